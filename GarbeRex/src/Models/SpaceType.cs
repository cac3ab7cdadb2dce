/*
 * Space categories, numbered from 0 for Room to 3 for Unknown.
 */
namespace GarbeRex.Models
{
    public enum SpaceType
    {
        Room,
        Desk,
        Informal,
        Unknown
    }
}
