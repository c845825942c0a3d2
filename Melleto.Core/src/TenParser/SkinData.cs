/*
 * Pairs a table string with a fixed count and an index that stays writable after construction.
 */
namespace Melleto.Core.TenParser;

internal class SkinData
{
    public readonly int Count;
    public readonly string Table;
    public int Index;

    public SkinData(string table, int count, int index)
    {
        this.Table = table;
        this.Count = count;
        this.Index = index;
    }
}
