#!/bin/bash
# Builds every part; "./build.sh test" also runs the tests, "./build.sh start" starts the host.
set -e
cd "$(dirname "$0")"
dotnet build 002_GWA/GWA.csproj -nologo -v q
# 001_part: the compiled 3.2 -> 4.3 upgrade stylesheet, built against Mono's System.Xml
mkdir -p 002_GWA/src/Wnioski/3.2
mcs -target:library -nowarn:219,414 -r:System.Xml.dll -out:002_GWA/src/Wnioski/3.2/Upgrade43.xsl.compiled.dll 001_part/src/Transform.cs
# HTMLDOC for the PDF (Debian's htmldoc): the HtmlDocDir folder holds htmldoc.exe and the program's data
htmldoc=$(command -v htmldoc) || { echo "the PDF needs Debian's htmldoc (apt-get install htmldoc)" >&2; exit 1; }
mkdir -p 002_GWA/src/htmldoc
ln -sfn "$htmldoc" 002_GWA/src/htmldoc/htmldoc.exe
ln -sfn "${htmldoc%/bin/htmldoc}/share/htmldoc/data" 002_GWA/src/htmldoc/data
ln -sfn "${htmldoc%/bin/htmldoc}/share/htmldoc/fonts" 002_GWA/src/htmldoc/fonts
if [ -f 003_GWACassiniHost/GWACassiniHost.csproj ]; then
    dotnet build 003_GWACassiniHost/GWACassiniHost.csproj -nologo -v q
fi
case "$1" in
test)
    dotnet build tests/GWA.Tests/GWA.Tests.csproj -nologo -v q
    runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
    log="${TMPDIR:-/tmp}/gwa-tests.log"
    set +e
    mono "$runner" tests/GWA.Tests/bin/GWA.Tests.dll -noappdomain -parallel none | tee "$log"
    status=${PIPESTATUS[0]}
    total=$(grep -o 'Total: [0-9]*' "$log" | tail -1 | grep -o '[0-9]*')
    failed=$(grep -o 'Failed: [0-9]*' "$log" | tail -1 | grep -o '[0-9]*')
    errors=$(grep -o 'Errors: [0-9]*' "$log" | tail -1 | grep -o '[0-9]*')
    failed=$(( ${failed:-0} + ${errors:-0} ))
    echo "$(( ${total:-0} - failed )) passed, $failed failed"
    exit $status
    ;;
start)
    exec xvfb-run -a mono 003_GWACassiniHost/bin/GWACassiniHost.exe
    ;;
esac
