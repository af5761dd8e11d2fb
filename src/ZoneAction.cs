/*
 * Declares the three actions a zone can take: ignore, store, remove.
 */
namespace ShoreSync
{
    internal enum ZoneAction { Ignore, Store, Remove }
}
