#!/usr/bin/env bash
# Builds the setup and runs it as a user would, against the stand-ins in stubs/.
cd "$(dirname "$0")/.." || exit 1
url=http://127.0.0.1:8765/revit/ log=$(mktemp) want=$(mktemp -d)
stubs/download-server 8765 2>"$log" & server=$!
trap 'kill $server' EXIT
dotnet build src -o out -v q --nologo || exit 1
export XDG_CONFIG_HOME=$(mktemp -d)
dir=$XDG_CONFIG_HOME/Autodesk/Revit/Addins/2027
pass=0 fail=0
# check NAME EXIT TEXT FILE [CONDITION]: the setup, downloading $url$FILE, exits EXIT, prints TEXT and CONDITION holds
check() {
  out=$(ADDIN_DOWNLOAD_URL=$url$4 out/Setup </dev/null)
  if [ $? = "$2" ] && [[ $out == *"$3"* ]] && eval "${5:-:}"; then pass=$((pass+1)); else fail=$((fail+1)); echo "FAIL: $1"; echo "$out"; fi
}
stubs/Revit & revit=$!
check guard 1 "Revit is running. Close all Revit windows, then run this setup again." addin-install.zip '[ ! -s "$log" ]'
kill $revit; wait $revit 2>/dev/null
check "failed download" 1 "Download failed: " missing.zip
check "failed install" 1 "Install failed: " ""
mkdir -p "$dir"; echo old >"$dir/Addin.addin"
curl -s ${url}addin-install.zip -o "$want.zip" && python3 -m zipfile -e "$want.zip" "$want"
check "install and update" 0 "Installed to $dir" addin-install.zip 'diff -r "$want" "$dir"'
echo "$pass passed, $fail failed"
[ $fail = 0 ]
