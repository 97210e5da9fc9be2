#!/bin/sh
# Runs the built launcher under mono, as a user would, on packages made in a temporary folder.
top=$(cd "$(dirname "$0")/.." && pwd)
tmp=$(mktemp -d); trap 'rm -rf "$tmp"' EXIT
unset DISPLAY
passed=0 failed=0
ok() { if [ "$1" = "$2" ]; then passed=$((passed+1)); else failed=$((failed+1)); echo "FAIL: $3: got '$1', want '$2'"; fi; }

mkdir -p "$tmp/lone" "$tmp/pkg/bin" "$tmp/pkg/pc"
cp "$top/bin/Install-Cafe-au-Lait.exe" "$tmp/lone"
cp "$top/bin/Install-Cafe-au-Lait.exe" "$tmp/pkg/bin"
printf ' .. \n' > "$tmp/pkg/bin/tool-root.txt"
printf 'Set-Content ran $PWD\nexit 3\n' > "$tmp/pkg/pc/Start-Cafe-au-Lait.ps1"
cd "$top/stubs"

out=$(mono "$tmp/lone/Install-Cafe-au-Lait.exe" --check 2>&1)
ok "$?:$out" "1:" "--check without the script"
mono "$tmp/pkg/bin/Install-Cafe-au-Lait.exe" --check
ok "$?:$(cat "$tmp/pkg/ran" 2>/dev/null)" "0:" "--check through tool-root.txt"
mono "$tmp/pkg/bin/Install-Cafe-au-Lait.exe"
ok "$?:$(cat "$tmp/pkg/ran")" "3:$tmp/pkg" "start"

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
