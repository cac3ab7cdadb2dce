#!/usr/bin/env bash
# Starts Desk Monitor on this machine: builds with the sign-in stand-in, starts the desk-booking API
# replacement in the background, points ApiUrl and InternetCheckUrl at it through MacAddress.local.config
# beside the exe, runs the program, and stops the replacement when the program exits.
# Set SIGNIN_STANDIN_ACCOUNT to the account to sign in as; DESKS_FILE and API_PREFIX override the defaults.
set -euo pipefail
cd "$(dirname "$0")/.."
prefix="${API_PREFIX:-http://127.0.0.1:5080/}"
dotnet build MacAddress.slnx -p:SignInStandIn=true -v quiet -nologo
out=MacAddress/bin/Debug/net48
cat > "$out/MacAddress.local.config" <<XML
<appSettings>
  <add key="ApiUrl" value="${prefix}api/" />
  <add key="InternetCheckUrl" value="${prefix}api/generate_204" />
</appSettings>
XML
mono stubs/DeskBookingApi/bin/Debug/net48/DeskBookingApi.exe "$prefix" "${DESKS_FILE:-stubs/DeskBookingApi/desks.json}" &
api=$!
trap 'kill $api' EXIT
cd "$out"
mono MacAddress.exe
