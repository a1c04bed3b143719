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
			source = ReadAll(input);
			PdfDocument = PdfReader.Open(new MemoryStream(source), PdfDocumentOpenMode.Modify);
			Pages = new PageCollection(this);
			Form = new Form(this);
		}

		public Document(Stream input, string password)
		{
			source = ReadAll(input);
			PdfDocument = PdfReader.Open(new MemoryStream(source), password, PdfDocumentOpenMode.Modify);
			Pages = new PageCollection(this);
			Form = new Form(this);
		}

		private readonly byte[] source;
		private byte[] saved;

		internal PdfDocument PdfDocument { get; private set; }

		public PageCollection Pages { get; private set; }

		public Form Form { get; private set; }

		/// <summary>
		/// Encrypts the document on save. An empty owner password is replaced by a random one, so the
		/// permissions cannot be lifted.
		/// </summary>
		public void Encrypt(string userPassword, string ownerPassword, Permissions permissions, CryptoAlgorithm cryptoAlgorithm)
		{
			bool print = (permissions & Permissions.PrintDocument) != 0;
			Encrypt(userPassword, ownerPassword, print, print, false, false, false, false, false);
		}

		public void Encrypt(string userPassword, string ownerPassword, Facades.DocumentPrivilege privileges, CryptoAlgorithm cryptoAlgorithm, bool usePdf20)
		{
			Encrypt(userPassword, ownerPassword, privileges.AllowDegradedPrinting || privileges.AllowPrint, privileges.AllowPrint, privileges.AllowModifyContents,
				privileges.AllowCopy, privileges.AllowModifyAnnotations, privileges.AllowFillIn, privileges.AllowAssembly);
		}

		private void Encrypt(string userPassword, string ownerPassword, bool print, bool fullQualityPrint, bool modify, bool copy, bool annotations, bool fillIn, bool assemble)
		{
			var security = PdfDocument.SecuritySettings;
			security.UserPassword = userPassword ?? string.Empty;
			security.OwnerPassword = string.IsNullOrEmpty(ownerPassword) ? Guid.NewGuid().ToString("N") : ownerPassword;
			security.PermitPrint = print;
			security.PermitFullQualityPrint = fullQualityPrint;
			security.PermitModifyDocument = modify;
			security.PermitExtractContent = copy;
			security.PermitAnnotations = annotations;
			security.PermitFormsFill = fillIn;
			security.PermitAssembleDocument = assemble;
			PdfDocument.SecurityHandler.SetEncryptionToV4UsingAES(true);
		}

		/// <summary>
		/// Saves the document without encryption.
		/// </summary>
		public void Decrypt()
		{
			PdfDocument.SecurityHandler.SetEncryptionToNoneAndResetPasswords();
		}

		public void Save(string fileName)
		{
			using (var output = File.Create(fileName))
				Save(output, SaveFormat.Pdf);
		}

		public void Save(string fileName, SaveFormat format)
		{
			using (var output = File.Create(fileName))
				Save(output, format);
		}

		/// <summary>
		/// Writes the document as HTML to the file; see HtmlWriter.
		/// </summary>
		public void Save(string fileName, HtmlSaveOptions options)
		{
			HtmlWriter.Write(ReadableBytes(), fileName, options ?? new HtmlSaveOptions());
		}

		public void Save(Stream output)
		{
			Save(output, SaveFormat.Pdf);
		}

		/// <summary>
		/// PDFsharp writes a document once; later saves write the same bytes again.
		/// </summary>
		public void Save(Stream output, SaveFormat format)
		{
			if (format == SaveFormat.DocX)
			{
				WordWriter.Write(ReadableBytes(), output);
				return;
			}
			if (format == SaveFormat.Excel)
			{
				ExcelWriter.Write(ReadableBytes(), output);
				return;
			}
			byte[] bytes = Bytes();
			output.Write(bytes, 0, bytes.Length);
		}

		private byte[] Bytes()
		{
			if (saved == null)
			{
				HtmlLayout.LayOut(this);
				using (var stream = new MemoryStream())
				{
					PdfDocument.Save(stream, false);
					saved = stream.ToArray();
				}
			}
			return saved;
		}

		/// <summary>
		/// The document as read, or as saved when it was made here.
		/// </summary>
		internal byte[] ReadableBytes()
		{
			return saved ?? source ?? Bytes();
		}

		private static byte[] ReadAll(Stream input)
		{
			using (var copy = new MemoryStream())
			{
				input.CopyTo(copy);
				return copy.ToArray();
			}
		}

		internal int IndexOf(PdfPage page)
		{
			for (int i = 0; i < PdfDocument.PageCount; i++)
			{
				if (PdfDocument.Pages[i] == page)
					return i;
			}
			return -1;
		}

		public void Dispose()
		{
			PdfDocument.Dispose();
		}
	}
}
