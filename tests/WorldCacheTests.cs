/*
 * Tests the world cache's gzip format: a format number and a zone count, then each zone's x, z and
 * heights. Format 1 carries no coverage, which reads back as zeros. Helpers either write a header
 * and raw body by hand or send a single zone through Write, where lambdas turn the key into x and
 * z.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;
using Zone = (int x, int z, float[] heights, byte[] quality);

namespace ShoreSync.Tests
{
    public sealed class WorldCacheTests
    {
        /// <summary>
        /// Samples per zone; Empty below holds that many heights at two bytes each, after the two
        /// four-byte ints.
        /// </summary>
        private const int Samples = WorldCache.Side * WorldCache.Side;
        // One zone's x, z and heights, all zero.
        private static readonly byte[] Empty = new byte[8 + Samples * 2];

        private static List<Zone> Read(int format, int zones, IEnumerable<byte> body)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(new GZipStream(stream, CompressionLevel.Fastest, true)))
            {
                writer.Write(format);
                writer.Write(zones);
                writer.Write(body.ToArray());
            }
            stream.Position = 0;
            return Read(stream);
        }

        private static List<Zone> Read(Stream input)
        {
            var zones = new List<Zone>();
            WorldCache.Read(input, (x, z, heights, quality) => zones.Add((x, z, heights, quality)));
            return zones;
        }

        /// <summary>
        /// The only quality table is under key 0, so a key of 1 finds no coverage; key 0 lands at x
        /// = 4, z = -5.
        /// </summary>
        private static void Write(Stream output, int key, float[] heights, byte[] quality) =>
            WorldCache.Write(output, new Dictionary<int, float[]> { [key] = heights }, k => k + 4, k => -5,
                new Dictionary<int, byte[]> { [0] = quality });

        [Fact]
        public void WriteThenReadRoundTripsZonesAndFormatOneHasNoCoverage()
        {
            // Heights run up from -10 in steps of 0.05 and qualities cycle through 0 to 241, and
            // both must come back unchanged.
            float[] heights = Enumerable.Range(0, Samples).Select(i => (i - 200) / 20f).ToArray();
            byte[] quality = Enumerable.Range(0, Samples).Select(i => (byte)(i % 242)).ToArray();
            var stream = new MemoryStream();
            Write(stream, 0, heights, quality);
            stream.Position = 0;

            var zone = Assert.Single(Read(stream));
            Assert.Equal((4, -5), (zone.x, zone.z));
            Assert.Equal(heights, zone.heights);
            Assert.Equal(quality, zone.quality);
            Assert.All(Assert.Single(Read(1, 1, Empty)).quality, sample => Assert.Equal(0, sample));
        }

        [Fact]
        public void ReadRejectsBadFormatCountCoverageAndTrailingData()
        {
            Assert.Throws<InvalidDataException>(() => Read(3, 0, Empty));
            Assert.Throws<InvalidDataException>(() => Read(2, -1, Empty));
            // This is format 2 with one zone and a lone extra byte of 242 after the heights.
            Assert.Throws<InvalidDataException>(() => Read(2, 1, Empty.Append((byte)242)));
            // There are no zones, yet one byte remains, which counts as trailing data.
            Assert.Throws<InvalidDataException>(() => Read(2, 0, new byte[1]));
        }

        [Fact]
        public void WriteRejectsTooManyZonesBadSizesAndMissingCoverage()
        {
            var stream = new MemoryStream();
            var many = Enumerable.Range(0, WorldCache.MaxZones + 1).ToDictionary(i => i, _ => new float[Samples]);
            Assert.Throws<InvalidDataException>(() => WorldCache.Write(stream, many, k => k, k => k, new Dictionary<int, byte[]>()));
            // Too many zones are refused before anything reaches the stream.
            Assert.Equal(0, stream.Length);

            // Ten samples instead of Side squared, first for heights and then for quality.
            Assert.Throws<InvalidDataException>(() => Write(stream, 0, new float[10], new byte[Samples]));
            Assert.Throws<InvalidDataException>(() => Write(stream, 0, new float[Samples], new byte[10]));
            Assert.Throws<KeyNotFoundException>(() => Write(stream, 1, new float[Samples], new byte[Samples]));
        }
    }
}
