using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.WorkspaceDetails;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Order follows the dictionary's enumeration order, which is not defined; adding or removing
/// entries between calls can shift or repeat items.
/// </summary>
public class TreeViewPagerDict
{
    private Dictionary<int, BaseNode> dictWorkspaces; // ID, workspace
    private int m_iSkipCount = 0;

    public TreeViewPagerDict(Dictionary<int, BaseNode> items)
    {
        dictWorkspaces = items ?? throw new ArgumentNullException(nameof(items));
        Reset();
    }

    /// <summary>
    /// Gets the next batch of items
    /// </summary>
    /// <param name="count">Number of items to retrieve (default 10)</param>
    /// <returns>IReadyonly list of nodes</returns>
    public IReadOnlyList<BaseNode> GetNext(int count = 10)
    {
        var result = new List<BaseNode>();
        var skipped = 0;
        var taken = 0;

        // Each call walks from the start and skips already returned values, so paging through all
        // items costs quadratic time.
        foreach (var kvp in dictWorkspaces.Values)
        {
            if (skipped < m_iSkipCount)
            {
                skipped++;
                continue;
            }

            result.Add(kvp);
            taken++;

            // Checked only after adding, so a count of zero or less still takes one item.
            if (taken >= count)
                break;
        }

        m_iSkipCount += result.Count;

        return result;
    }
    /// <summary>
    /// Try to get next 10 items
    /// </summary>
    public bool TryGetNext10(out IReadOnlyList<BaseNode> items)
    {
        items = GetNext(10);
        return items.Count > 0;
    }

    /// <summary>
    /// Gets the next batch of items as ID list.
    /// </summary>
    /// <param name="n">Number of items to retrieve</param>
    /// <returns>True if any node IDs were retrieved (may be fewer than requested if near end of collection)</returns>
    public bool TryGetNextNItemsAsIDs(out List<int> itemIDs, int n)
    {
        var result = GetNext(n);
        itemIDs = new List<int>();

        if (result != null && result.Count > 0)
        {
            foreach (BaseNode node in result)
            {
                itemIDs.Add(node.ID);
            }
        }

        // An empty batch means the end; the position is not advanced past the item count.
        return result.Count > 0;
    }

    /// <summary>
    /// Resets the pager to start from the beginning
    /// </summary>
    public void Reset()
    {
        m_iSkipCount = 0;
    }
}
