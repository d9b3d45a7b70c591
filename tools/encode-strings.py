#!/usr/bin/env python3
"""Encodes texts into the program's string resource (src/strings.bin), the format that
src/ResourceStrings.cs and src/Decryptor.cs read. It only encodes: it never reads a text back.

    python3 tools/encode-strings.py TEXTS [RESOURCE]

TEXTS holds lines "id<TAB>text" (\\n, \\r, \\t and \\\\ are escapes); only the ids it names are set,
the others keep their records. The ids and the room each has come from the GetString calls in src/.
A text whose record outgrows its room goes through a redirect record to the end of the file."""
import os
import re
import struct
import sys

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
OFFSET_KEY = -194190509
LENGTH_KEY = 0x538DADFA
REDIRECT_KEY = -1401794042
REDIRECT_SIZE = 11


def int32(value):
    return (value + 2**31) % 2**32 - 2**31


def slots():
    ids = set()
    for name in os.listdir(os.path.join(ROOT, 'src')):
        if name.endswith('.cs'):
            with open(os.path.join(ROOT, 'src', name), encoding='utf-8') as f:
                ids.update(int(m) for m in re.findall(r'GetString\((-?\d+)\)', f.read()))
    offsets = sorted(i ^ OFFSET_KEY for i in ids)
    rooms = {o: n - o for o, n in zip(offsets, offsets[1:])}
    rooms[offsets[-1]] = REDIRECT_SIZE
    return rooms


def encrypt(seed, data):
    x0 = seed[1]
    key = ((len(data) + 11) ^ (x0 + 7)) & 0xFF
    rand = (seed[0] | (seed[2] << 8)) + (key << 3)
    random = 0
    out = bytearray()
    for i, plain in enumerate(data):
        if i % 2 == 0:
            rand = int32(rand * 214013 + 2531011)
            random = (rand >> 16) & 0xFFFF
        yy = random & 0xFF
        random >>= 8
        value = plain ^ x0 ^ ((key + 3) & 0xFF) ^ yy
        out.append(value)
        key = value
    return bytes(out)


def record(offset, text):
    seed = os.urandom(3)
    if all(ord(c) < 256 for c in text):
        data, flags = text.encode('latin-1'), 0x80000000
    else:
        data, flags = text.encode('utf-16-le'), 0
    word = int32((flags | len(data)) ^ offset ^ LENGTH_KEY)
    return seed + struct.pack('<i', word) + encrypt(seed, data)


def redirect(offset, target):
    value = int32((target ^ OFFSET_KEY) ^ REDIRECT_KEY) & 0xFFFFFFFF
    index = bytes([(value >> 8) & 0xFF, (value >> 24) & 0xFF, value & 0xFF, (value >> 16) & 0xFF])
    return os.urandom(3) + struct.pack('<i', int32(-2 ^ offset ^ LENGTH_KEY)) + index


def unescape(text):
    return re.sub(r'\\(.)', lambda m: {'n': '\n', 'r': '\r', 't': '\t'}.get(m.group(1), m.group(1)), text)


def main(texts_path, resource_path):
    rooms = slots()
    end = max(rooms) + rooms[max(rooms)]
    if os.path.exists(resource_path):
        with open(resource_path, 'rb') as f:
            resource = bytearray(f.read())
    else:
        resource = bytearray(struct.pack('<hh', -23256, 3 ^ 12486))
    resource.extend(bytes(max(0, end - len(resource))))
    with open(texts_path, encoding='utf-8') as f:
        for line in f.read().splitlines():
            if not line.strip() or line.startswith('#'):
                continue
            ident, text = line.split('\t', 1)
            offset = int(ident) ^ OFFSET_KEY
            if offset not in rooms:
                sys.exit('no GetString call reads id ' + ident)
            rec = record(offset, unescape(text))
            if len(rec) > rooms[offset]:
                if rooms[offset] < REDIRECT_SIZE:
                    sys.exit('the text of id %s needs %d bytes and has %d' % (ident, len(rec), rooms[offset]))
                target = len(resource)
                resource.extend(record(target, unescape(text)))
                rec = redirect(offset, target)
            resource[offset:offset + len(rec)] = rec
    with open(resource_path, 'wb') as f:
        f.write(resource)


if __name__ == '__main__':
    if len(sys.argv) not in (2, 3):
        sys.exit(__doc__)
    main(sys.argv[1], sys.argv[2] if len(sys.argv) == 3 else os.path.join(ROOT, 'src', 'strings.bin'))
