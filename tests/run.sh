#!/bin/sh
# Builds the tests and runs each in a test host process of its own under Xvfb, as each window of
# the program runs in a process of its own; prints "N passed, N failed" and fails if any failed.
cd "$(dirname "$0")"
dotnet build WatchFile.Tests.csproj -v q -nologo || exit 1
nPass=0; nFail=0
for sTest in $(dotnet test WatchFile.Tests.csproj --no-build --list-tests | sed -n 's/^    WatchFile\.Tests\./WatchFile.Tests./p'); do
  if xvfb-run -a dotnet test WatchFile.Tests.csproj --no-build --filter "FullyQualifiedName=$sTest" > /tmp/watchfile-test.log 2>&1; then
    nPass=$((nPass + 1)); echo "passed $sTest"
  else
    nFail=$((nFail + 1)); echo "FAILED $sTest"; cat /tmp/watchfile-test.log
  fi
done
echo "$nPass passed, $nFail failed"
[ "$nFail" -eq 0 ]
