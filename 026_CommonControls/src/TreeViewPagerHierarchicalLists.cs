using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.WorkspaceDetails;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// Pages over a depth-first snapshot of the tree taken at construction or Reset, so changes to the
/// tree in between are not seen until Reset is called.
/// </summary>
public class TreeViewPagerHierarchicalLists
{
    private readonly ObservableCollection<IANodeDetails> _rootNodes;
    private List<IANodeDetails> _flattenedList;
    private int _skipCount = 0;

    public TreeViewPagerHierarchicalLists(ObservableCollection<IANodeDetails> rootNodes)
    {
        // The collection is kept by reference, so Reset reflects nodes added or removed since
        // construction.
        _rootNodes = rootNodes ?? throw new ArgumentNullException(nameof(rootNodes));
        BuildFlattenedList();
    }

    /// <summary>
    /// Resets the pager to start from the beginning
    /// </summary>
    public void Reset()
    {
        _skipCount = 0;
        BuildFlattenedList(); // Rebuild in case tree structure changed
    }

    /// <summary>
    /// Builds a flattened list of all nodes in depth-first order
    /// </summary>
    private void BuildFlattenedList()
    {
        // A fresh list replaces the old one, so a rebuild never keeps stale entries.
        _flattenedList = new List<IANodeDetails>();

        foreach (var rootNode in _rootNodes)
        {
            AddNodeAndChildrenRecursively(rootNode);
        }
    }

    /// <summary>
    /// Recursively adds a node and all its children to the flattened list
    /// </summary>
    /// <param name="node">The node to add along with its descendants</param>
    private void AddNodeAndChildrenRecursively(IANodeDetails node)
    {
        // The parent is added before its children, giving pre-order: a root, then its first
        // child's whole subtree, then the next child.
        _flattenedList.Add(node);

        // A null or empty children list ends the branch.
        if (node.children != null && node.children.Count > 0)
        {
            foreach (var child in node.children)
            {
                AddNodeAndChildrenRecursively(child);
            }
        }
    }

    /// <summary>
    /// Gets the next batch of items
    /// </summary>
    /// <param name="count">Number of items to retrieve (default 10)</param>
    /// <returns>List of nodes (may be fewer than requested if near end of collection)</returns>
    public IReadOnlyList<IANodeDetails> GetNext(int count = 10)
    {
        // Zero or negative counts are rejected, unlike the dictionary pager, which returns one
        // item for them.
        if (count <= 0) throw new ArgumentOutOfRangeException(nameof(count));

        var result = _flattenedList
            .Skip(_skipCount)
            .Take(count)
            .ToList();

        // Advancing by the actual result size keeps the position at most the list length, so
        // HasMore turns false after the last batch.
        _skipCount += result.Count;
        return result;
    }

    /// <summary>
    /// Try to get next 10 items
    /// </summary>
    public bool TryGetNext10(out IReadOnlyList<IANodeDetails> items)
    {
        items = GetNext(10);
        // False only when nothing remained; a short final batch still returns true.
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
        itemIDs = result.Select(node => node.ID).ToList();
        return result.Count > 0;
    }

    /// <summary>
    /// Total number of nodes in the flattened list (roots + all descendants)
    /// </summary>
    public int TotalNodeCount => _flattenedList.Count;

    /// <summary>
    /// Total number of nodes returned so far
    /// </summary>
    public int ReturnedCount => _skipCount;

    /// <summary>
    /// Determines if there are more items available to return
    /// </summary>
    public bool HasMore => _skipCount < _flattenedList.Count;
}
