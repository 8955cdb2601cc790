using System.Collections.Generic;

/// <summary>
/// The integers the feature's code works with, looked up by index. Each index stands for one
/// value that no other index has.
/// </summary>
internal static class ConstantSource
{
    private static readonly Dictionary<int, int> Values = new Dictionary<int, int>
    {
        // Levels in steps of 10, from 10 to 100.
        { 4, 10 }, { 3, 20 }, { 5, 30 }, { 6, 40 }, { 2, 50 }, { 8, 60 }, { 7, 70 }, { 9, 80 }, { 10, 90 }, { 11, 100 },
        { 0, 0 }, { 1, 1 }, { 12, 2 }, { 14, 3 }, { 15, 4 }, { 13, 5 }, { 17, 6 }, { 18, 7 }, { 19, 8 }, { 20, 9 },
        // Byte mask, and the addresses of LED current, reference voltage, configuration CRC and
        // offset CRCs.
        { 31, 255 }, { 27, 24 }, { 28, 26 }, { 29, 28 }, { 30, 254 },
        // Duty-cycle maximum.
        { 23, 1023 },
        // Memory banks: configuration, offsets 10 to 50, offsets 60 to 100.
        { 24, 21 }, { 25, 22 }, { 26, 23 },
        // Offset limits.
        { 32, 1000 }, { 33, -1000 },
        // Duty-cycle defaults for 10 to 100 %.
        { 34, 102 }, { 35, 205 }, { 36, 307 }, { 37, 409 }, { 38, 512 }, { 39, 614 }, { 40, 716 }, { 41, 818 }, { 42, 921 }, { 43, 1020 },
        // Maximum of LED current and reference voltage, and the reference-voltage default.
        { 44, 4095 }, { 45, 2500 },
        // Offset defaults.
        { 46, 51 }, { 47, 120 }, { 48, 61 }, { 49, 130 }, { 50, 65 }, { 51, 140 }, { 52, 71 }, { 53, 31 }, { 54, 150 },
        { 55, 75 }, { 56, 160 }, { 57, 81 }, { 58, 170 }, { 59, 85 }, { 60, 36 }, { 61, 180 }, { 62, 91 }
    };

    internal static int ig(int index)
    {
        return Values[index];
    }
}
