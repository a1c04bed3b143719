// Stand-in for Aspose.Pdf (not served): a PDF document, held as a PDFsharp document.
using System;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
	public class Document : IDisposable
	{
		public Document()
		{
			PdfDocument = new PdfDocument();
			Pages = new PageCollection(this);
			Form = new Form(this);
		}

		public Document(Stream input)
		{
			PdfDocument = PdfReader.Open(input, PdfDocumentOpenMode.Modify);
			Pages = new PageCollection(this);
			Form = new Form(this);
		}

		public Document(Stream input, string password)
		{
			PdfDocument = PdfReader.Open(input, password, PdfDocumentOpenMode.Modify);
			Pages = new PageCollection(this);
			Form = new Form(this);
		}

		internal PdfDocument PdfDocument { get; private set; }

		public PageCollection Pages { get; private set; }

		public Form Form { get; private set; }

		/// <summary>
		/// Encrypts the document on save. An empty owner password is replaced by a random one, so the
		/// permissions cannot be lifted.
		/// </summary>
		public void Encrypt(string userPassword, string ownerPassword, Permissions permissions, CryptoAlgorithm cryptoAlgorithm)
		{
			var security = PdfDocument.SecuritySettings;
			security.UserPassword = userPassword ?? string.Empty;
			security.OwnerPassword = string.IsNullOrEmpty(ownerPassword) ? Guid.NewGuid().ToString("N") : ownerPassword;
			bool print = (permissions & Permissions.PrintDocument) != 0;
			security.PermitPrint = print;
			security.PermitFullQualityPrint = print;
			security.PermitModifyDocument = false;
			security.PermitExtractContent = false;
			security.PermitAnnotations = false;
			security.PermitFormsFill = false;
			security.PermitAssembleDocument = false;
			security.SecurityHandler.SetEncryptionToV4UsingAES(true);
		}

		/// <summary>
		/// Saves the document without encryption.
		/// </summary>
		public void Decrypt()
		{
			PdfDocument.SecuritySettings.SecurityHandler.SetEncryptionToNoneAndResetPasswords();
		}

		public void Save(Stream output)
		{
			Save(output, SaveFormat.Pdf);
		}

		public void Save(Stream output, SaveFormat format)
		{
			HtmlLayout.LayOut(this);
			PdfDocument.Save(output, false);
		}

		public void Dispose()
		{
			PdfDocument.Dispose();
		}
	}
}
