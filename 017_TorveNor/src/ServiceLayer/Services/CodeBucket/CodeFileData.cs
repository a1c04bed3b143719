namespace TorveNor.ServiceLayer.Services.CodeBucket
{
	using System.Runtime.Serialization;
    using TorveNor.Data.DataTypes;

    /// <summary>
    /// Represents code file data used when creating/updating an existing code bucket
    /// </summary>
	[DataContract()]
	public class CodeFileData : FileData
	{
		/// <summary>
		/// Carries the extra fields of a code file on top of the shared file data.
		/// </summary>
		private string typeName;
		private string id;
        /// <summary>
        /// Holds ids of other code files; it may be null when nothing was set.
        /// </summary>
        private string[] _dependsOn;

		/// <summary>
		/// Initializes a new instance of the <see cref="CodeFileData"/> class.
		/// </summary>
		public CodeFileData() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="CodeFileData"/> class.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="contents">The contents.</param>
		/// <param name="typeName">Name of the type.</param>
		/// <param name="id">The id.</param>
		public CodeFileData(string fileName, byte[] contents, string typeName, string id) : base(fileName, contents)
		{
			this.typeName = typeName;
			this.id = id;
		}
		/// <summary>
		/// The C# type name associated with the file
		/// </summary>
		[DataMember]
		public string TypeName
		{
			get { return this.typeName; }
			set { this.typeName = value; }
		}
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>
		/// The identifier.
		/// </value>
		[DataMember]
		public string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

        /// <summary>
        /// All CodeFileDatas that this depends on
        /// </summary>
        [DataMember]
        public string[] DependsOn
        {
            get { return this._dependsOn; }
            set { this._dependsOn = value; }
        }
    }
}
