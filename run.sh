#!/bin/bash
# slimKEYS: build, test and start (see README.md).
#   ./run.sh build            build everything into bin/
#   ./run.sh test             build, then run all tests under Xvfb
#   ./run.sh start [args]     build if needed, then run bin/slimKEYS.exe on $DISPLAY
set -e
cd "$(dirname "$0")"
export LD_LIBRARY_PATH="$PWD/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_IOMAP=all
export MONO_WINFORMS_XIM_STYLE=disabled

build() {
    dotnet build slimKEYS.slnx -nologo -v q -clp:ErrorsOnly
}

case "$1" in
    build)
        build
        ;;
    test)
        build
        runner=$(ls "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
        rm -f tests/bin/results.xml
        status=0
        xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/slimKEYS.Tests.dll -parallel none -noshadow -noappdomain -xml tests/bin/results.xml || status=$?
        if [ -f tests/bin/results.xml ]; then
            total=$(grep -o '<assembly [^>]*' tests/bin/results.xml | grep -o ' total="[0-9]*"' | grep -o '[0-9]*')
            failed=$(grep -o '<assembly [^>]*' tests/bin/results.xml | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*')
            errors=$(grep -o '<assembly [^>]*' tests/bin/results.xml | grep -o ' errors="[0-9]*"' | grep -o '[0-9]*')
            skipped=$(grep -o '<assembly [^>]*' tests/bin/results.xml | grep -o ' skipped="[0-9]*"' | grep -o '[0-9]*')
            echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
        else
            echo "0 passed, 1 failed"
            status=1
        fi
        exit $status
        ;;
    start)
        shift
        [ -f bin/slimKEYS.exe ] || build
        exec mono bin/slimKEYS.exe "$@"
        ;;
    *)
        echo "usage: $0 build|test|start [args]" >&2
        exit 2
        ;;
esac
