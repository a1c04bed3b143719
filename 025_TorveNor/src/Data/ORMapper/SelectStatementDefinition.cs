/*
 * Holds the parts of a SELECT statement as plain values: fields, table source, distinct, top,
 * where, order by and group by. It does no validation and generates no SQL.
 */
namespace TorveNor.Data.ORMapper;


public class SelectStatementDefinition
{
    private string tableSource;
    private string distinct;
    /// <summary>
    /// Nullable, so an unset top count can be told apart from 0.
    /// </summary>
    private int? top;
    private string where;
    private string orderBy;
    private string groupBy;
    /// <summary>
    /// Starts as an empty array, so a default instance has non-null Fields. The full constructor
    /// and the setter store whatever array they receive, including null.
    /// </summary>
    private string[] fields = new string[0];

    public SelectStatementDefinition(){}
    public SelectStatementDefinition(string[] fields, string tableSource, string distinct, int? top, string where, string orderby, string groupby)
    {
    	this.fields = fields;
    	this.tableSource = tableSource;
    	this.distinct = distinct;
    	this.top = top;
    	this.where = where;
    	this.orderBy = orderby;
    	this.groupBy = groupby;
    }
    public string[] Fields
    {
    	get{return fields;}
    	set{fields = value;}
    }
    
    public string TableSource
    {
    	get{return tableSource;}
    	set{tableSource = value;}
    }
    
    public string Distinct
    {
    	get{return distinct;}
    	set{distinct = value;}
    }
    
    public int? Top
    {
    	get{return top;}
    	set{top = value;}
    }
    
    public string Where
    {
    	get{return where;}
    	set{where = value;}
    }
    
    public string OrderBy
    {
    	get{return orderBy;}
    	set{orderBy = value;}
    }
    
    public string GroupBy
    {
    	get{return groupBy;}
    	set{groupBy = value;}
    }
}
