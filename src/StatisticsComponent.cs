/*
 * A named group of running statistics per tag, sent inside the upload payload. AddSample updates
 * the min, max, count, total and sum of squares for each given tag, and creates the entry the
 * first time a tag appears. A sample with several tags counts once for each tag.
 */
using System;
using System.Collections.Generic;

public class StatisticsComponent
{
	public StatisticsComponent (string strname)
	{
		name = strname;
		metrics = new Dictionary<string, StatisticsMetrics>();
	}

    public string name { get; set; }
    public int duration { get; set; }
    public Dictionary<string, StatisticsMetrics> metrics { get; set; }

    public void Clear()
    {
        metrics.Clear();
        duration = 0;
    }

    public void AddSample(string[] tags, ulong elapstime)
    {
        foreach (string tag in tags)
        {
            if (!metrics.ContainsKey(tag))
            {
                StatisticsMetrics m = new StatisticsMetrics();
                m.min = elapstime;
                m.max = elapstime;
                m.count = 1;
                // For example, samples of 3 and then 5 give min 3, max 5, count 2, total 8 and sum
                // of squares 34. The ulong arithmetic wraps without error when it overflows.
                m.sum_of_squares = elapstime * elapstime;
                m.total = elapstime;
                metrics.Add(tag, m);
            }
            else
            {
                metrics[tag].min = Math.Min(metrics[tag].min, elapstime);
                metrics[tag].max = Math.Max(metrics[tag].max, elapstime);
                metrics[tag].count++;
                metrics[tag].total += elapstime;
                metrics[tag].sum_of_squares += elapstime * elapstime;
            }
        }
    }
}
