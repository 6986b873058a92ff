/// <summary>
/// Running statistics for one tag: min, max, total, count and sum of squares, from which mean and
/// variance can be derived. Each property only reads or writes its backing field.
/// </summary>
public class StatisticsMetrics {
    // 最小值
    private ulong nMin;
    public ulong min { get { return nMin; } set { nMin = value; } }
    // 最大值
    private ulong nMax;
    public ulong max { get { return nMax; } set { nMax = value; } }
    // 总值
    private ulong nTotal;
    public ulong total { get { return nTotal; } set { nTotal = value; } }
    // 个数
    private int nCount;
    public int count { get { return nCount; } set { nCount = value; } }
    // 平方和
    private ulong nSumOfSquares;
    public ulong sum_of_squares { get { return nSumOfSquares; } set { nSumOfSquares = value; } }
}
