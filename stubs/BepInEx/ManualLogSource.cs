/*
 * Stands in for BepInEx's log source: each message is one console line naming its level and
 * source.
 */
using System;

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        private readonly string source;

        public ManualLogSource(string source)
        {
            this.source = source;
        }

        public void LogInfo(object data) => Write("Info", data);

        public void LogWarning(object data) => Write("Warning", data);

        private void Write(string level, object data) => Console.WriteLine($"[{level,-7}:{source}] {data}");
    }
}
