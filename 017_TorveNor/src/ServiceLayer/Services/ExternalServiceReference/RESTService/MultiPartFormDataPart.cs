/*
 * Describes one part of a multipart/form-data request body. A part is either a file or a text
 * value, and it can carry its own filename, Content-Type and extra headers. Validation flags a
 * missing name or file as fatal and an empty value as a warning. GetRequestBodyFromParts joins a
 * set of parts into the raw bytes of the body, using a boundary string supplied by the caller.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.IO;
namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    [DataContract]
    [Writable]
    public class MultiPartFormDataPart : IValidationSource
    {
        [WritableValue]
        private string name;

        [WritableValue]
        private MultiPartFormDataPartType partType;

        [WritableValue]
        private FileData file;

        [WritableValue]
        private string partValue;

        [WritableValue]
        private string contentType;

        [WritableValue]
        private bool overrideFilename;

        [WritableValue]
        private string filename;

        [WritableValue]
        private SimpleKeyValuePair[] additionalHeaders;

        [DataMember]
        [PropertyClassification("Name", 0)]
        public string Name { get => this.name; set => this.name = value; }

        [DataMember]
        [PropertyClassification("Part Type", 10)]
        public MultiPartFormDataPartType PartType
        {
            get => this.partType; set => this.partType = value;
        }

        [DataMember]
        [PropertyClassification("File", 15)]
        [PropertyHiddenByValue("PartType", MultiPartFormDataPartType.File)]
        public FileData File
        {
            get => this.file; set => this.file = value;
        }

        [DataMember]
        [PropertyClassification("Value", 15)]
        [PropertyHiddenByValue("PartType", MultiPartFormDataPartType.Value)]
        public string PartValue
        {
            get => this.partValue; set => this.partValue = value;
        }

        [DataMember]
        [PropertyClassification("Content Type", 20)]
        public string ContentType
        {
            get => this.contentType; set => this.contentType = value;
        }

        [DataMember]
        [PropertyClassification("Override Filename", 30)]
        public bool OverrideFilename
        {
            get => this.overrideFilename; set => this.overrideFilename = value;
        }

        [DataMember]
        [PropertyClassification("Filename", 40)]
        [BooleanPropertyHidden("OverrideFilename", false)]
        public string Filename
        {
            get => this.filename; set => this.filename = value;
        }

        [DataMember]
        [PropertyClassification("Additional Headers", 50)]
        public SimpleKeyValuePair[] AdditionalHeaders
        {
            get => this.additionalHeaders; set => this.additionalHeaders = value;
        }

        /// <summary>
        /// File parts show their byte count, for example "doc (1024 bytes)", or "(file missing)"
        /// when there are no contents. Value parts show "name - value", and a null value is shown
        /// as "(null)".
        /// </summary>
        public override string ToString()
        {
            if (PartType == MultiPartFormDataPartType.File)
            {
                if (this.File?.Contents != null)
                {
                    return $"{name} ({File.Contents.Length} bytes)";
                }
                else
                {
                    return $"{name} (file missing)";
                }
            }
            else
            {
                return $"{name} - {PartValue ?? "(null)"}";
            }
        }

        /// <summary>
        /// Collects every problem rather than stopping at the first. A missing name is fatal, a
        /// File part without contents is fatal, and an empty Value part only raises a warning,
        /// because it is sent as an empty body.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> problems = new List<ValidationIssue>();
            if (String.IsNullOrEmpty(this.Name))
            {
                problems.Add(new ValidationIssue(this, $"Name is required", "", BreakLevel.Fatal, "Name"));
            }
            if (PartType == MultiPartFormDataPartType.File)
            {
                if (this.File?.Contents == null)
                {
                    problems.Add(new ValidationIssue(this, $"File is required", "", BreakLevel.Fatal, "File"));
                }
            }
            if (PartType == MultiPartFormDataPartType.Value && String.IsNullOrEmpty(this.PartValue))
            {
                problems.Add(new ValidationIssue(this, $"Value is empty", "", BreakLevel.Warning, "PartValue"));
            }
            return problems.ToArray();
        }

        /// <summary>
        /// Writes each part as "--boundary", CRLF, the header lines, an empty line, the content and
        /// CRLF, then closes with "--boundary--" and no trailing CRLF. With boundary "b" and one
        /// Value part named "x" holding "1", the body is: --b CRLF Content-Disposition: form-data;
        /// name="x" CRLF CRLF 1 CRLF --b--. An empty collection yields only "--b--".
        /// </summary>
        public static byte[] GetRequestBodyFromParts(ICollection<MultiPartFormDataPart> parts, string boundary)
        {
            using (MemoryStream requestStream = new MemoryStream())
            {
                byte[] boundaryBytes = Encoding.UTF8.GetBytes(boundary);
                byte[] lineBreakBytes = Encoding.UTF8.GetBytes("\r\n");
                byte[] dashDashBytes = Encoding.UTF8.GetBytes("--");
                foreach (MultiPartFormDataPart part in parts)
                {
                    try
                    {
                        requestStream.Write(dashDashBytes, 0, dashDashBytes.Length);
                        requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                        requestStream.Write(lineBreakBytes, 0, lineBreakBytes.Length);
                        // When OverrideFilename is set, Filename is used whatever the part type,
                        // and an empty Filename leaves out the filename attribute even for a file
                        // part.
                        if (part.OverrideFilename)
                        {
                            string contentDispositionHeader = "Content-Disposition: form-data; name=\"" + part.Name + "\"";
                            if (!string.IsNullOrEmpty(part.Filename))
                            {
                                contentDispositionHeader += "; filename=\"" + part.Filename + "\"";
                            }
                            byte[] contentDispositionHeaderBytes = Encoding.UTF8.GetBytes(contentDispositionHeader);
                            requestStream.Write(contentDispositionHeaderBytes, 0, contentDispositionHeaderBytes.Length);
                            requestStream.Write(lineBreakBytes, 0, lineBreakBytes.Length);
                        }
                        else
                        {
                            // Without the override, only File parts get a filename, and it is
                            // taken from File.FileName when that is not empty.
                            if (part.PartType == MultiPartFormDataPartType.File)
                            {
                                string contentDispositionHeader = "Content-Disposition: form-data; name=\"" + part.Name + "\"";
                                if (!string.IsNullOrEmpty(part.File?.FileName))
                                {
                                    contentDispositionHeader += "; filename=\"" + part.File.FileName + "\"";
                                }
                                byte[] contentDispositionHeaderBytes = Encoding.UTF8.GetBytes(contentDispositionHeader);
                                requestStream.Write(contentDispositionHeaderBytes, 0, contentDispositionHeaderBytes.Length);
                            }
                            else
                            {
                                string contentDispositionHeader = "Content-Disposition: form-data; name=\"" + part.Name + "\"";
                                byte[] contentDispositionHeaderBytes = Encoding.UTF8.GetBytes(contentDispositionHeader);
                                requestStream.Write(contentDispositionHeaderBytes, 0, contentDispositionHeaderBytes.Length);
                            }
                            requestStream.Write(lineBreakBytes, 0, lineBreakBytes.Length);
                        }

                        // Content-Type is written only when it is not empty; additional headers
                        // follow as "Key: Value" lines in array order.
                        if (!string.IsNullOrEmpty(part.ContentType))
                        {
                            string contentTypeHeader = "Content-Type: " + part.ContentType;
                            byte[] contentTypeHeaderBytes = Encoding.UTF8.GetBytes(contentTypeHeader);
                            requestStream.Write(contentTypeHeaderBytes, 0, contentTypeHeaderBytes.Length);
                            requestStream.Write(lineBreakBytes, 0, lineBreakBytes.Length);
                        }

                        if (part.AdditionalHeaders != null)
                        {
                            foreach (SimpleKeyValuePair additionalHeader in part.AdditionalHeaders)
                            {
                                string headerLine = additionalHeader.Key + ": " + additionalHeader.Value;
                                byte[] headerLineBytes = Encoding.UTF8.GetBytes(headerLine);
                                requestStream.Write(headerLineBytes, 0, headerLineBytes.Length);
                                requestStream.Write(lineBreakBytes, 0, lineBreakBytes.Length);
                            }
                        }

                        //Content is separated from headers by an extra line break
                        requestStream.Write(lineBreakBytes, 0, lineBreakBytes.Length);
                        if (part.PartType == MultiPartFormDataPartType.File)
                        {
                            // A File part without contents fails here. The catch below wraps this
                            // error and any other write error in a LoggedException that names the
                            // part.
                            if (part.File?.Contents == null)
                            {
                                throw new ArgumentException($"File part '{part.Name}' is missing");
                            }
                            requestStream.Write(part.File.Contents, 0, part.File.Contents.Length);
                        }
                        else
                        {
                            // A null value is written as an empty string, so the part still gets
                            // its blank content line.
                            byte[] bytes = Encoding.UTF8.GetBytes((part.PartValue ?? ""));
                            requestStream.Write(bytes, 0, bytes.Length);
                        }
                        requestStream.Write(lineBreakBytes, 0, lineBreakBytes.Length);
                    }
                    catch (Exception e)
                    {
                        throw new LoggedException("Error adding part '" + part.Name + "' to request body: " + e.Message, e);
                    }
                }

                //final boundary line
                requestStream.Write(dashDashBytes, 0, dashDashBytes.Length);
                requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                requestStream.Write(dashDashBytes, 0, dashDashBytes.Length);
                return requestStream.ToArray();
            }
        }
    }
}
