#!/usr/bin/env python3
"""Rewrites README.md's "Left out of the build" table from the <Compile/Page Remove> entries
and their comments in each part's .csproj. Run from the repository root."""
import glob, re
rows = []
for proj in sorted(glob.glob("[0-9][0-9][0-9]_*/*.csproj")):
    part = proj.split("/")[0]
    why = ""
    text = open(proj, encoding="utf-8").read()
    # A file removed from one item type and included as another (App.xaml) is in the build.
    included = set(re.findall(r'<(?:Compile|Page|ApplicationDefinition) Include="([^"]+)"', text))
    for line in text.splitlines():
        m = re.search(r"<!--\s*(.*?)\s*-->", line)
        if m:
            why = m.group(1)
        m = re.search(r'<(Compile|Page|ApplicationDefinition) Remove="([^"]+)"', line)
        # A code-behind is listed apart only when its page stays in the build.
        if m and m.group(2) not in included and not (m.group(1) == "Compile" and m.group(2).endswith(".xaml.cs")
                                                      and f'Page Remove="{m.group(2)[:-3]}"' in text):
            rows.append(f"| {part} | `{m.group(2)}` | {why.replace('|', '/')} |")
readme = open("README.md", encoding="utf-8").read()
head, sep, _ = readme.partition("## Left out of the build\n")
table = "\n".join(["", "| part | file | why |", "|---|---|---|"] + rows) + "\n"
open("README.md", "w", encoding="utf-8").write(head + sep + table)
print(len(rows), "rows")
