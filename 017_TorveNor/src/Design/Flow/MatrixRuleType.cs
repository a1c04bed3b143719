namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The layout a matrix rule is designed and evaluated in.
    /// </summary>
    public enum MatrixRuleType
    {
        Matrix,
        Tree,
    }
}
