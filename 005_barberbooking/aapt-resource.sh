#!/usr/bin/env bash
# Makes the head's Resource ids as Xamarin.Android's build does: aapt compiles the Android resources
# into R.java, which becomes the C# partial class barberbooking.Droid.Resource (usage: MANIFEST RES OUT.cs).
set -euo pipefail
gen="$(dirname "$3")/aapt"
mkdir -p "$gen"
aapt package -f -m -J "$gen" -M "$1" -S "$2" -I /usr/share/android-framework-res/framework-res.apk
sed -n -E \
  -e 's/^public final class R \{/namespace barberbooking.Droid {\npublic partial class Resource {/p' \
  -e 's/^    public static final class (.)(.*) \{/    public partial class \u\1\2 {/p' \
  -e 's/^        public static final int (.)(.*)=(0x[0-9a-f]+);/        public const int \u\1\2 = \3;/p' \
  -e 's/^(    )?\}$/&/p' \
  "$(find "$gen" -name R.java)" > "$3"
echo "}" >> "$3"
