/*
 * Reads and writes a gzip-compressed binary cache of zone heights and coverage. A header holds the
 * format and the zone count. Each zone then stores its x and z, 33×33 heights as 16-bit
 * twentieths, and for format 2, 33×33 coverage bytes. Read accepts formats 1 and 2 and passes each
 * zone to the callback. Write always emits format 2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace ShoreSync
{
    internal static class WorldCache
    {
        /// <summary>
        /// 33 × 33 = 1089 samples per zone.
        /// </summary>
        internal const int Side = 33;
        /// <summary>
        /// Bounds the zone count on both read and write, so a corrupt count cannot drive an
        /// unbounded loop.
        /// </summary>
        internal const int MaxZones = 8192;
        private const int Format = 2;

        internal static void Read(Stream input, Action<int, int, float[], byte[]> add)
        {
            // leaveOpen is true, so the caller's stream stays open after reading.
            using (var gzip = new GZipStream(input, CompressionMode.Decompress, true))
            using (var reader = new BinaryReader(gzip))
            {
                int format = reader.ReadInt32();
                if (format != 1 && format != 2) throw new InvalidDataException("Unknown cache format.");
                int zones = reader.ReadInt32();
                if (zones < 0 || zones > MaxZones) throw new InvalidDataException("Invalid zone count.");
                for (int i = 0; i < zones; i++)
                {
                    int x = reader.ReadInt32();
                    int z = reader.ReadInt32();
                    var heights = new float[Side * Side];
                    // Stored in twentieths: a short of 1235 reads back as 61.75.
                    for (int j = 0; j < heights.Length; j++) heights[j] = reader.ReadInt16() / 20f;
                    var quality = new byte[heights.Length];
                    // Format 1 has no coverage, so quality stays all zeros.
                    if (format == 2)
                        for (int j = 0; j < quality.Length; j++)
                        {
                            quality[j] = reader.ReadByte();
                            if (quality[j] > 241) throw new InvalidDataException("Invalid coverage.");
                        }
                    add(x, z, heights, quality);
                }
                // The last zone must end the stream; any extra byte is rejected.
                if (gzip.ReadByte() != -1) throw new InvalidDataException("Trailing zone data.");
            }
        }

        internal static void Write<T>(Stream output, Dictionary<T, float[]> zones,
            Func<T, int> x, Func<T, int> z, Dictionary<T, byte[]> quality)
        {
            // Checked before any output, so an oversized map writes nothing.
            if (zones.Count > MaxZones) throw new InvalidDataException("Too many zones.");
            using (var gzip = new GZipStream(output, CompressionLevel.Fastest, true))
            using (var writer = new BinaryWriter(gzip))
            {
                writer.Write(Format);
                writer.Write(zones.Count);
                foreach (var zone in zones)
                {
                    writer.Write(x(zone.Key));
                    writer.Write(z(zone.Key));
                    if (zone.Value.Length != Side * Side)
                        throw new InvalidDataException("Invalid zone dimensions.");
                    foreach (float value in zone.Value)
                        writer.Write((short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(value * 20f))));
                    // Every height key must also be in quality, or the indexer throws
                    // KeyNotFoundException.
                    var samples = quality[zone.Key];
                    if (samples.Length != Side * Side) throw new InvalidDataException("Invalid coverage length.");
                    writer.Write(samples);
                }
            }
        }
    }
}
