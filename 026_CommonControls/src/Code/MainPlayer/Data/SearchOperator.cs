namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// How several search names combine in WorkspaceTree.FindFolderNodesByName: all must match,
    /// or any.
    /// </summary>
    public enum SearchOperator
    {
        SO_AND = 0,
        SO_OR = 1
    }
}
