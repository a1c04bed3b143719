/*
 * ORM entity that stores the file size and modification time last recorded for each source, keyed
 * by source name.
 */
using System;
using TorveNor.Data.ORMapper;

namespace RenroNix;

[ORMEntity]
internal class KnownTypeSource : BaseORMEntity
{
  [ORMPrimaryKeyField("source_name")]
  public string SourceName { get; set; }

  [ORMField("modifier_date")]
  public DateTime ModifiedDate { get; set; }

  [ORMField("file_size")]
  public long FileSize { get; set; }
}
