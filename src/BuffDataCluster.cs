/*
 * Accumulates numeric buff values under paths of string parts, with one configured wildcard token.
 * Keys are the parts joined by '&' with trailing wildcards dropped. A root without a registered
 * dependency keeps one plain sum per exact key. For a root passed to RegisterDependency, every
 * token and wildcard combination is created up front: AppendBuff adds to each entry it matches,
 * and GetBuff reads back a single entry, so a general buff also counts in each specific slot.
 */
using System;
using System.Collections.Generic;
using System.Text;

/*
 * wildcard is supported.
 * only support sigle layer buff dependency (eg. speicified building type dependent BuffValue)
 */
public class BuffData
{
    public string key;
    public string[] parts;
    public double buffValue;
}
public class BuffDataCluster
{
    private const string SEPERATOR = "&";

    private string wildcard = string.Empty;
    private Dictionary<string, BuffData> cluster = new Dictionary<string, BuffData>();
    /// <summary>
    /// Per root, the pre-created entries that AppendBuffWithDependency may add to.
    /// </summary>
    private Dictionary<string, HashSet<BuffData>> dependencies = new Dictionary<string, HashSet<BuffData>>();
    /// <summary>
    /// Scratch buffer shared by ComposeKey and reset after each use.
    /// </summary>
    private StringBuilder sb = new StringBuilder();

    public BuffDataCluster(string wildtoken)
    {
        Utils.Assert(!string.IsNullOrEmpty(wildtoken), string.Empty);
        this.wildcard = wildtoken;
    }

    public void AppendBuff(double value, string[] parts)
    {
        Utils.Assert(parts.Length > 0, string.Empty);
        string root = parts[0];

        HashSet<BuffData> hash = null;
        dependencies.TryGetValue(root, out hash);

        // No dependency for this root: the value goes to the exact key, which is created on first
        // use.
        if (hash == null)
        {
            GetBuffData(parts).buffValue += value;
        }
        else
        {
            AppendBuffWithDependency(value, hash, parts);
        }
    }

    private void AppendBuffWithDependency(double value, HashSet<BuffData> hash, string[] parts)
    {
        var root = parts[0];
        // A one-part lookup yields the key of the root alone, which is the all-wildcard entry made
        // by RegisterDependency, so its parts length is the registered depth.
        BuffData rootData = GetBuffData(new string[] { root });
        Utils.Assert(parts.Length <= rootData.parts.Length, "Buff dependency not registered!");

        var sameLen = Math.Min(parts.Length, rootData.parts.Length);

        foreach (var data in hash)
        {
            bool apply = true;
            for (var i = 1; i < sameLen; i++)
            {
                var that = parts[i];
                var this_ = data.parts[i];
                // Positions match when they are equal or when either side is the wildcard. With
                // tokens [[a,b],[x,y]], appending 5 to [atk,a] adds to atk, atk&a, atk&a&x,
                // atk&a&y, atk&*&x and atk&*&y, but to no entry holding b.
                if (that != this_ && that != this.wildcard && this_ != this.wildcard)
                {
                    apply = false;
                    break;
                }
            }
            if (apply)
            {
                data.buffValue += value;
            }
        }
    }

    public double GetBuff(string[] parts)
    {
        string root = parts[0];

        HashSet<BuffData> hash = null;
        dependencies.TryGetValue(root, out hash);

        if (hash == null)
        {
            return GetBuffData(parts).buffValue;
        }
        else
        {
            // Missing entries are not created for dependent roots, so an unregistered combination
            // reads 0.
            var ret = GetBuffData(parts, false);
            Utils.Assert(null != ret, "Buff dependency not registered!");
            return ret != null ? ret.buffValue : 0;
        }
    }

    private BuffData GetBuffData(string[] parts, bool createIfNotExist = true)
    {
        string key = ComposeKey(parts);

        BuffData ret = null;
        cluster.TryGetValue(key, out ret);

        if (ret == null && createIfNotExist)
        {
            ret = new BuffData();
            ret.key = key;
            ret.parts = parts;
            ret.buffValue = 0;
            cluster.Add(key, ret);
        }

        return ret;
    }

    public void ClearDependencies()
    {
        // Entries stay in the cluster; their root is afterwards treated as independent.
        dependencies.Clear();
    }

    public void ClearBuffData()
    {
        // Values are zeroed, but keys and dependency sets remain.
        foreach (var pair in cluster)
        {
            pair.Value.buffValue = 0;
        }
    }

    public void RegisterDependency(string root, string[] tokens)
    {
        string[][] all = new string[1][];
        all[0] = tokens;
        RegisterDependency(root, all);
    }

    public void RegisterDependency(string root, string[][] tokens)
    {
        // check params
        Utils.Assert(tokens.Length > 0, string.Empty);
        Utils.Assert(!dependencies.ContainsKey(root), string.Empty);

        // alloc hash
        HashSet<BuffData> hash = new HashSet<BuffData>();
        dependencies.Add(root, hash);

        // alloc root data
        string[] parts = new string[tokens.Length + 1];
        // The root entry gets one wildcard per token slot, e.g. root atk with two slots gives
        // [atk,*,*] and key atk.
        parts[0] = root;
        for (int i = 0; i < tokens.Length; i++)
        {
            parts[i + 1] = this.wildcard;
        }
        hash.Add(GetBuffData(parts));

        RegisterDependency_Recursive(hash, tokens, parts, tokens.Length);
    }

    /// <summary>
    /// Fills each wildcard slot with each of its tokens and recurses until every slot has been
    /// tried. With [[a,b],[x,y]] this yields atk&amp;a, atk&amp;b, atk&amp;*&amp;x, atk&amp;*&amp;y
    /// and the four full pairs; a combination reached twice resolves to the same stored entry.
    /// </summary>
    private void RegisterDependency_Recursive(HashSet<BuffData> hash, string[][] tokens, string[] parts, int slotRemain)
    {
        // conditional assert
        Utils.Assert(slotRemain >= 1, string.Empty);

        // to lowest layer
        bool isLast = slotRemain == 1;

        // foreach all wildcard
        for (var i = 1; i < parts.Length; i++)
        {
            if (parts[i] != this.wildcard)
            {
                continue;
            }

            // Slot i uses token list i-1, since position 0 holds the root.
            var j = i - 1;

            foreach (var token in tokens[j])
            {
                var newParts = parts.Clone() as string[];
                newParts[i] = token;
                var data = GetBuffData(newParts);
                if (!hash.Contains(data))
                {
                    hash.Add(data);
                }
                if (!isLast)
                {
                    RegisterDependency_Recursive(hash, tokens, newParts, slotRemain - 1);
                }
            }
        }
    }

    private string ComposeKey(string[] parts)
    {
        Utils.Assert(parts.Length > 0, string.Empty);

        // Trailing wildcards are dropped, so [atk,*] and [atk] share the key atk; wildcards in the
        // middle remain, as in atk&*&x.
        if (parts[parts.Length - 1] == this.wildcard)
        {
            var last = -1;
            for (var i = parts.Length - 2; i >= 0; i--)
            {
                if (parts[i] != this.wildcard)
                {
                    last = i;
                    break;
                }
            }
            Utils.Assert(last >= 0, string.Empty);

            for (var i = 0; i <= last; i++)
            {
                Utils.Assert(!string.IsNullOrEmpty(parts[i]), string.Empty);
                if (sb.Length > 0)
                {
                    sb.Append(SEPERATOR);
                }
                sb.Append(parts[i]);
            }
            var key = sb.ToString();
            // Clearing the shared builder keeps the next key from starting with this one.
            sb.Length = 0;
            return key;
        }

        return string.Join(SEPERATOR, parts);
    }
}
