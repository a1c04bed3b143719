/*
 * Persists one link from a page to another page as an ORM entity, storing the linking page's id
 * plus both the target's id and its path. The three columns together make up the named table
 * index. Each value is a plain get/set pair over a private field, with no checks.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
  /// <summary>
  /// Represents a ContentPageLink entity.
  /// </summary>
  [ORMEntity]
  [ORMTableIndex("content_page_link_index", new string[] {"page_id", "linked_page_id", "linked_page_path"}, true)]
  [Exportable]
  [Writable]
  public class ContentPageLink
    : BaseORMEntity
  {
    // Primary key of the link row; its property is hidden from property views but serialized as a
    // data member.
    [WritableValue]
    [ORMPrimaryKeyField]
    private string id;
    private string pageId;
    private string linkedPageId;
    private string linkedPagePath;

    [PropertyHidden]
    [DataMember]
    public string Id
    {
      get
      {
        return this.id;
      }
      set
      {
        this.id = value;
      }
    }

    [WritableValue]
    [ORMField]
    public string PageId
    {
      get
      {
        return this.pageId;
      }
      set
      {
        this.pageId = value;
      }
    }

    [ORMField]
    [WritableValue]
    public string LinkedPageId
    {
      get
      {
        return this.linkedPageId;
      }
      set
      {
        this.linkedPageId = value;
      }
    }

    [ORMField]
    [WritableValue]
    public string LinkedPagePath
    {
      get
      {
        return this.linkedPagePath;
      }
      set
      {
        this.linkedPagePath = value;
      }
    }
  }
}
