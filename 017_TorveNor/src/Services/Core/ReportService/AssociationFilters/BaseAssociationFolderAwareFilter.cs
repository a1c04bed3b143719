/*
 * Shared base for the association folder filters. FilterApplies accepts only statements whose
 * primary table is the association table set up by AssociationDataSource. UpdateStatementForFolder
 * adds an equality condition between the field each subclass names and the folder id.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Filters;

namespace TorveNor.Services.Core.ReportService.AssociationFilters;

[Writable]
public abstract class BaseAssociationFolderAwareFilter : FilterAwareFolder
{
	public abstract String FieldNameToMatchToCurrentFolderId { get; }

	public override bool FilterApplies(CompositeSelectStatement jSelect)
	{
		// The null check comes first, so a statement without a primary table is rejected rather
		// than dereferenced.
		return jSelect.PrimaryTable != null && jSelect.PrimaryTable.TableName == AssociationDataSource.ASSOCIATION_TABLE_NAME;
	}

	protected override void UpdateStatementForFolder(CompositeSelectStatement statement, string folderId)
	{
		statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(FieldNameToMatchToCurrentFolderId, QueryMatchType.Equals, folderId));
	}

	public override string ToString()
	{
		return "Association From Current Folder";
	}
}
