#!/usr/bin/env python3
"""Stand-in for the danmaku-to-ASS converter that Common.Helper.GetAss starts at
PublicConfig.Danmu2AssFilePath: danmu2ass.py XML_PATH [OUT] [-s WIDTHxHEIGHT] [other options].
It writes the .ass file beside the XML (same name, .ass), one Dialogue line a d element, each shown
for eight seconds from the time its p attribute starts with."""
import os
import sys
import xml.etree.ElementTree as ET


def stamp(seconds):
    return '%d:%02d:%05.2f' % (seconds // 3600, seconds % 3600 // 60, seconds % 60)


def main(args):
    source = args[0]
    size = args[args.index('-s') + 1] if '-s' in args else '1280x720'
    width, height = size.split('x')
    lines = ['[Script Info]', 'ScriptType: v4.00+', 'PlayResX: ' + width, 'PlayResY: ' + height, '',
             '[V4+ Styles]',
             'Format: Name, Fontname, Fontsize, PrimaryColour, SecondaryColour, OutlineColour, BackColour, Bold, Italic, '
             'Underline, StrikeOut, ScaleX, ScaleY, Spacing, Angle, BorderStyle, Outline, Shadow, Alignment, MarginL, '
             'MarginR, MarginV, Encoding',
             'Style: Default,Microsoft YaHei,20,&H00FFFFFF,&H00FFFFFF,&H00000000,&H00000000,0,0,0,0,100,100,0,0,1,1,0,8,0,0,0,1',
             '', '[Events]', 'Format: Layer, Start, End, Style, Name, MarginL, MarginR, MarginV, Effect, Text']
    for item in ET.parse(source).getroot().iter('d'):
        start = float(item.get('p').split(',')[0])
        text = (item.text or '').replace('\n', ' ')
        lines.append('Dialogue: 0,%s,%s,Default,,0,0,0,,%s' % (stamp(start), stamp(start + 8), text))
    with open(os.path.splitext(source)[0] + '.ass', 'w', encoding='utf-8-sig') as out:
        out.write('\n'.join(lines) + '\n')


if __name__ == '__main__':
    main(sys.argv[1:])
