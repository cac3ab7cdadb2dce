using MacAddress.Common.Logging;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System;
using System.IO;
using System.Security.Cryptography;

namespace MacAddress.Services
{
    /// <summary>
    /// ADAL token cache kept in a file encrypted with DPAPI CurrentUser scope, so only the same
    /// Windows user can decrypt it.
    /// </summary>
    class FileCache : TokenCache
    {
        private static readonly Object FileLock = new Object();
        public string CacheFilePath;
        private string appDataFolder;
        // Initializes the the cache against a local file.
        // If the file is already present, it loads its content in the ADAL cache
        public FileCache(string filePath = @".\TokenCache.dat")
        {
            // The cache lives under %AppData%\VelroRel Desk Monitor. The folder is created first
            // because File.WriteAllBytes does not create directories.
            appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VelroRel Desk Monitor\";
            CheckDir(appDataFolder);
            filePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VelroRel Desk Monitor\TokenCache.dat";
            try
            {
                CacheFilePath = filePath;
                this.AfterAccess = AfterAccessNotification;
                this.BeforeAccess = BeforeAccessNotification;
                // Static lock, shared by all FileCache instances in this process only. It does not
                // guard against other processes.
                lock (FileLock)
                {
                    // Passes null when no file exists yet.
                    this.Deserialize((File.Exists(CacheFilePath)) ? ProtectedData.Unprotect(File.ReadAllBytes(CacheFilePath), null, DataProtectionScope.CurrentUser) : null);
                }
            }
            catch (Exception ex)
            {
                // A failed load is logged, not thrown, so the app still starts.
                LogFactory.Logger.Error("FileCache()");
                LogFactory.Logger.Error(ex);
            }
        }

        public override void Clear()
        {
            base.Clear();
            // File.Delete does not throw when the file is already gone.
            File.Delete(CacheFilePath);
        }

        // Triggered right before ADAL needs to access the cache.
        // Reload the cache from the persistent store in case it changed since the last access.
        private void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            try
            {
                lock (FileLock)
                {
                    // Reload before every access so changes written by another instance are seen.
                    this.Deserialize((File.Exists(CacheFilePath)) ? ProtectedData.Unprotect(File.ReadAllBytes(CacheFilePath), null, DataProtectionScope.CurrentUser) : null);
                }
            }
            catch (Exception ex)
            {
                LogFactory.Logger.Error("BeforeAccessNotification()");
                LogFactory.Logger.Error(ex);
            }
        }

        // Triggered right after ADAL accessed the cache.
        private void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            try
            {
                // if the access operation resulted in a cache update
                if (this.HasStateChanged)
                {
                    lock (FileLock)
                    {
                        // reflect changes in the persistent store
                        File.WriteAllBytes(CacheFilePath, ProtectedData.Protect(this.Serialize(), null, DataProtectionScope.CurrentUser));
                        // once the write operation took place, restore the HasStateChanged bit to false
                        this.HasStateChanged = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFactory.Logger.Error("AfterAccessNotification()");
                LogFactory.Logger.Error(ex);
            }
        }

        private string CheckDir(string dir)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            return dir;
        }
    }
}
