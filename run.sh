#!/usr/bin/env bash
# Installs what the module needs (the 32-bit Mono runtime, the stand-in's compiler), builds, and runs
# the tests (./run.sh test) or the example (./run.sh example).
set -euo pipefail
cd "$(dirname "$0")"
prefix=${MONO32_PREFIX:-/opt/mono-i386}
packages="mono-devel libc6:i386 zlib1g:i386 libgssapi-krb5-2:i386 libsqlite3-0:i386 gcc-i686-linux-gnu"
if ! dpkg -s $packages >/dev/null 2>&1; then
	dpkg --add-architecture i386
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $packages >/dev/null
fi
# The i386 runtime is unpacked beside the amd64 one, which brings the class libraries.
if [ ! -x "$prefix/usr/bin/mono-sgen" ]; then
	debs=$(mktemp -d)
	(cd "$debs" && apt-get download -qq mono-runtime-sgen:i386 mono-runtime-common:i386 2>/dev/null)
	for deb in "$debs"/*.deb; do dpkg-deb -x "$deb" "$prefix"; done
	sed "s|\$mono_libdir|$prefix/usr/lib|g" "$prefix/etc/mono/config" > "$prefix/config"
fi
export MONO_CONFIG="$prefix/config"
mono32="$prefix/usr/bin/mono-sgen"
case "${1:-test}" in
test)
	dotnet build tests -c Release -nologo -v q
	"$mono32" "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.x86.exe" \
		tests/bin/Release/net48/Program.Tests.dll -noshadow
	;;
example)
	dotnet build examples -c Release -nologo -v q
	"$mono32" examples/bin/Release/net48/Example.exe
	;;
esac
