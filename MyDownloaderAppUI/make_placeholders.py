#!/usr/bin/env python3
# Writes the blank placeholder art and sound the program loads (Skins/, Config/News, Config/VideoData, Config/downLoad_Music.wav).
"""Run from anywhere: python3 MyDownloaderAppUI/make_placeholders.py

Each picture is a flat colour with a one-pixel border, of the size the code draws or cuts from it
(e.g. tab/control_back_74X33-1.png: three 74x33 button frames and the background column at x=222).
spliterbgleft.jpg holds PNG data: GDI+ reads pictures by their content, not their name.
"""
import math, os, struct, wave, zlib

HERE = os.path.dirname(os.path.abspath(__file__))
SKIN = 'Skins/default/MyDownloader/'
PALE, LINE = (236, 241, 248), (160, 176, 200)

# path: (width, height, fill colour)
PICTURES = {
    SKIN + 'panelBottomTop.png': (16, 16, PALE),
    SKIN + 'spliterbgright.png': (16, 16, PALE),
    SKIN + 'spliterbgleft.jpg': (200, 16, PALE),
    SKIN + 'tableTopLeft.png': (199, 18, (214, 226, 242)),
    SKIN + 'tableTopRight.png': (68, 3, (214, 226, 242)),
    SKIN + 'xinghao_no.png': (111, 86, (220, 220, 220)),
    SKIN + '系统机器软件.png': (111, 86, (208, 224, 236)),
    SKIN + 'batdown.png': (149, 48, (120, 180, 240)),
    SKIN + 'batsyn.png': (149, 48, (120, 200, 160)),
    SKIN + 'singledown.png': (149, 48, (120, 180, 240)),
    SKIN + 'singlesyn.png': (149, 48, (120, 200, 160)),
    SKIN + 'settile.png': (340, 23, (214, 226, 242)),
    SKIN + 'optionborder.png': (481, 385, (246, 248, 252)),
    SKIN + 'option_ok_no.png': (80, 22, (214, 226, 242)),
    SKIN + 'option_ok_flash.png': (80, 22, (190, 210, 238)),
    SKIN + 'option_ok_yes.png': (80, 22, (170, 196, 232)),
    SKIN + 'option_cancel_no.png': (80, 22, (214, 226, 242)),
    SKIN + 'option_cancel_flash.png': (80, 22, (190, 210, 238)),
    SKIN + 'option_cancel_yes.png': (80, 22, (170, 196, 232)),
    SKIN + 'btn_sz.png': (108, 24, (214, 226, 242)),
    SKIN + 'xz_bg.png': (104, 19, (190, 210, 238)),
    SKIN + 'xz_bg0.png': (104, 19, PALE),
    SKIN + 'download_sz_close_no.png': (20, 23, (214, 226, 242)),
    SKIN + 'download_sz_close_yes.png': (20, 23, (232, 150, 150)),
    SKIN + 'MyMessage_combobox.png': (200, 25, (250, 250, 250)),
    SKIN + 'triangle.png': (8, 8, (120, 120, 120)),
    SKIN + 'righttouch_menu_images_02.png': (32, 32, (150, 190, 230)),
    SKIN + 'righttouch_menu_images_03.png': (32, 32, (150, 210, 170)),
    SKIN + 'back_yes.png': (96, 18, (190, 210, 238)),
    SKIN + 'back_no.png': (96, 18, (214, 226, 242)),
    SKIN + 'checkbox.png': (14, 14, (90, 150, 220)),
    SKIN + 'uncheckbox.png': (14, 14, (250, 250, 250)),
    SKIN + 'RUBBISH.png': (16, 16, (150, 150, 150)),
    SKIN + 'WORKING.png': (16, 16, (80, 180, 90)),
    SKIN + 'WAITING.png': (16, 16, (235, 200, 60)),
    SKIN + 'PAUSE.png': (16, 16, (240, 150, 50)),
    SKIN + 'END.png': (16, 16, (70, 130, 220)),
    SKIN + 'ERROR.png': (16, 16, (220, 60, 60)),
    SKIN + 'videoplay_no.png': (16, 16, (200, 200, 200)),
    SKIN + 'videoplay_yes.png': (16, 16, (40, 170, 170)),
    SKIN + 'star.png': (16, 16, (245, 190, 40)),
    SKIN + 'downloadsegment_2.png': (16, 16, (120, 160, 220)),
    SKIN + 'downloadsegment_3.png': (16, 16, (120, 200, 160)),
    SKIN + 'downloadsegment_4.png': (16, 16, (220, 170, 110)),
    SKIN + 'video.png': (16, 16, (170, 120, 210)),
    SKIN + 'tab/control_back_74X33-1.png': (223, 33, (214, 226, 242)),
    SKIN + 'tab/tab_back.png': (274, 25, (214, 226, 242)),
    SKIN + 'tab/tab_images.png': (70, 14, (120, 160, 220)),
    SKIN + 'tab/tab2_button_no.png': (29, 140, (214, 226, 242)),
    SKIN + 'tab/tab2_button_yes.png': (29, 170, (190, 210, 238)),
    'Skins/default/Synchronization/selfSave.png': (400, 300, (245, 250, 245)),
    'Skins/default/Synchronization/MachinePic/T800_yes.png': (48, 48, (150, 190, 230)),
    'Skins/default/Synchronization/MachinePic/视频学习机H2_yes.png': (48, 48, (150, 190, 230)),
    'Skins/default/Synchronization/MachinePic/BOOK3_yes.png': (48, 48, (150, 190, 230)),
    'Skins/default/Models/T800.png': (200, 150, (200, 220, 245)),
    'Skins/default/Models/H2.png': (200, 150, (205, 235, 215)),
    'Skins/default/Models/BOOK3.png': (200, 150, (240, 225, 200)),
    'Skins/default/Models/T800dianduziliao.png': (200, 150, (200, 220, 245)),
    'Skins/default/Help/help_0.png': (120, 60, (225, 235, 245)),
    'Skins/default/Help/help_1.png': (120, 60, (225, 235, 245)),
    'Skins/default/Help/help_2.png': (120, 60, (225, 235, 245)),
    'Config/News/test.png': (800, 480, (250, 250, 250)),
    'Config/News/test_max.png': (1060, 480, (250, 250, 250)),
    'Config/VideoData/test.png': (111, 86, (220, 220, 220)),
    'Config/VideoData/teacher1.png': (80, 100, (225, 215, 205)),
    'Config/VideoData/teacher2.png': (80, 100, (205, 215, 225)),
}


def png(width, height, fill):
    rows = []
    for y in range(height):
        row = bytearray(b'\0')
        for x in range(width):
            row += bytes(LINE if x in (0, width - 1) or y in (0, height - 1) else fill)
        rows.append(bytes(row))

    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 2, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(b''.join(rows), 9)) + chunk(b'IEND', b''))


def write(path, data):
    path = os.path.join(HERE, path)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)


def main():
    for path, (width, height, fill) in PICTURES.items():
        write(path, png(width, height, fill))
    # The download-finished sound: 0.3 s of 880 Hz, 8 kHz 8-bit mono.
    path = os.path.join(HERE, 'Config', 'downLoad_Music.wav')
    with wave.open(path, 'wb') as w:
        w.setnchannels(1)
        w.setsampwidth(1)
        w.setframerate(8000)
        w.writeframes(bytes(128 + int(60 * math.sin(2 * math.pi * 880 * i / 8000)) for i in range(2400)))


if __name__ == '__main__':
    main()
