/*
 * Defines the two ways Lucene search terms can be joined.
 */
namespace TorveNor.Data.DataTypes

{
    [System.Serializable]

    public enum LuceneOperator

    {

        OR,

        AND

    }

}
