/*
 * Builds a sample file from the required FieldNames input and returns it as FileData under the
 * single Done outcome. By default the file is a CSV with a header row and two placeholder rows;
 * when AsFieldList is set it is a plain list of the names instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
	[Writable]
	[StepImplementations.ShapeImageAndColorProvider( null, "flow step images|database.svg" ), AutoRegisterStep( "Get Sample File", new string[]{ "Database" } )]
	public class GetSampleFileStep : AbstractImportStep, IDataConsumer
    {

		#region DEFINE: Private Component
		// Chooses what Run produces: true gives the plain name list, false gives the CSV sample.
		[WritableValue]
		private bool asFieldList = false;
		#endregion

		#region DEFINE: Public Properties
		public bool AsFieldList
		{
			get { return asFieldList; }
			set { asFieldList = value; }
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData("Done", new DataDescription[]{
						new DataDescription(typeof(FileData), "SampleFile")
					})
				};	
			}
		}

		public override ResultData Run( StepStartData data )
		{
			StringBuilder wcs = new StringBuilder();
			Type entity = GetEntityType( data );
			string[] fieldNames = data["FieldNames"] as string[];
			if(asFieldList){
				// One name per line, joined with Environment.NewLine, with no trailing newline,
				// ASCII-encoded as fieldNames.txt.
				return new ResultData("Done",new KeyValuePair<string, object>("SampleFile", new FileData("fieldNames.txt",Encoding.ASCII.GetBytes(string.Join(Environment.NewLine,fieldNames)))));
			}
			// The comma is skipped only for a name equal to the last one, so rows end without a
			// trailing comma.
			string last = fieldNames.LastOrDefault();
			foreach(string fieldName in fieldNames)
			{
				wcs.Append( fieldName );
				if(fieldName != last)
				{
					wcs.Append( "," );
				}
			}
			wcs.AppendLine();
			// Two identical placeholder rows follow the header. For example, {"Id","Name"} gives
			// "Id,Name", then "Id Value,Name Value" twice, each ending in Environment.NewLine.
			foreach(string fieldName in fieldNames)
			{
				wcs.Append( fieldName ).Append(" Value");
				if(fieldName != last)
				{
					wcs.Append( "," );
				}
			}
			wcs.AppendLine();
			foreach(string fieldName in fieldNames)
			{
				wcs.Append( fieldName ).Append(" Value");
				if(fieldName != last)
				{
					wcs.Append( "," );
				}
			}
			wcs.AppendLine();
			return new ResultData( "Done", new KeyValuePair<string, object>("SampleFile", new FileData("Sample.csv", Encoding.ASCII.GetBytes(wcs.ToString()))));

		}
		public override DataDescription[] InputData
		{
			get
			{
				// Adds the required string input FieldNames to the base inputs, and Run reads it
				// as string[].
				return base.InputData.Concat( new DataDescription[]{
					new DataDescription(typeof(string), "FieldNames", true)
				}).ToArray();
			}
		}

        #endregion
    }
}
