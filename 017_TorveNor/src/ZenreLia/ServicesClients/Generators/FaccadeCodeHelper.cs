/*
 * Builds CodeDom declarations for a facade class that wraps the public methods of a generated WCF
 * client type. CreateFaccadeTypeDeclaration adds a log field and settable Url and Binding
 * properties. It then calls CreateFaccadeMethod for each eligible client method, which emits a
 * method with the same signature. The emitted body is a text snippet: it picks the binding and
 * URL, fills a WCFCallInfo with method name, return type, optional compress flag and parameters,
 * then calls WCFCallHelper.MakeWCFCall while logging and profiling the call. GetTypeName turns
 * CodeTypeReferences into C# type text for the snippet's typeof expressions and casts.
 */
using System;
using System.Linq;
using System.CodeDom;
using TorveNor.ServiceLayer.Utilities;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using TorveNor.ServiceLayer;
using System.ServiceModel.Channels;

namespace ZenreLia.ServicesClients.Generators {
	internal static class FaccadeCodeHelper {
		public static CodeTypeDeclaration CreateFaccadeTypeDeclaration(Type contractType, string serviceName, CodeTypeReference contractTypeRef, CodeTypeDeclaration clientTypeDecl, string serviceClientFactoryFullName, string faccadeClassName, bool isSilverlight) {
			string contractTypeNamespace = contractType.Namespace;
			CodeTypeDeclaration faccadeTypeDeclaration = new CodeTypeDeclaration(faccadeClassName);

			// The log is named after the facade class; for example, a class named OrdersFacade
			// gets new TorveNor.Log("OrdersFacade").
			CodeMemberField logField = new CodeMemberField(typeof(TorveNor.Log).FullName, "log");
			logField.InitExpression = new CodeSnippetExpression(string.Format("new TorveNor.Log(\"{0}\")", faccadeClassName));
			faccadeTypeDeclaration.Members.Add(logField);

			// Url lets callers override the service address. Emitted methods fall back to the
			// factory BaseUrl plus the service name when Url is null.
			CodeMemberField urlField = new CodeMemberField(typeof(string), "url");
			CodeMemberProperty urlProperty = new CodeMemberProperty();
			urlProperty.Attributes = MemberAttributes.Public;
			urlProperty.Name = "Url";
			urlProperty.Type = new CodeTypeReference(typeof(string));
			urlProperty.HasGet = true;
			urlProperty.HasSet = true;
			urlProperty.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "url")));
			urlProperty.SetStatements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "url"), new CodePropertySetValueReferenceExpression()));

			faccadeTypeDeclaration.Members.Add(urlField);
			faccadeTypeDeclaration.Members.Add(urlProperty);

			/*
			 * creating the binding field and property on the faccade so the user can set their own bindings 
			 */
			CodeMemberField bindingField = new CodeMemberField(typeof(Binding), "binding");
			CodeMemberProperty bindingProperty = new CodeMemberProperty();
			bindingProperty.Attributes = MemberAttributes.Public;
			bindingProperty.Name = "Binding";
			bindingProperty.Type = new CodeTypeReference(typeof(Binding));
			bindingProperty.HasGet = true;
			bindingProperty.HasSet = true;
			bindingProperty.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "binding")));
			bindingProperty.SetStatements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "binding"), new CodePropertySetValueReferenceExpression()));

			faccadeTypeDeclaration.Members.Add(bindingField);
			faccadeTypeDeclaration.Members.Add(bindingProperty);


			// Contract methods are read once by reflection, so each Silverlight client method can
			// be matched by name to an OperationContract method to look for the compress-reply
			// attribute.
			MethodInfo[] reflectionMethods = contractType.GetMethods();
			foreach(CodeTypeMember typeMember in clientTypeDecl.Members) {
				// Only public methods that are not constructors get a wrapper; every other client
				// member is skipped.
				if((typeMember.Attributes & MemberAttributes.Public) == MemberAttributes.Public && typeMember is CodeMemberMethod && !(typeMember is CodeConstructor)) {
					CodeMemberMethod method = typeMember as CodeMemberMethod;

					// Outside Silverlight mode this stays false, so no wrapper sets CompressReply.
					bool compressAnnotationExists = false;
					if (isSilverlight) {
						// In Silverlight mode three kinds of method get no wrapper: methods
						// returning IAsyncResult, methods whose first parameter is an
						// IAsyncResult, and OpenAsync or CloseAsync.
						if (method.ReturnType != null && method.ReturnType.BaseType == typeof(IAsyncResult).FullName) {
							continue;
						} else if (method.Parameters.Count > 0 && method.Parameters[0].Type.BaseType == typeof(IAsyncResult).FullName) {
							continue;
						} else if (method.Name == "OpenAsync" || method.Name == "CloseAsync") {
							continue;
						} else {
							// Matching is by name only. With overloads, the first contract method
							// of that name with OperationContract decides whether the reply is
							// marked compressed.
							MethodInfo foundMethod = reflectionMethods.FirstOrDefault(m => string.Equals(m.Name, method.Name) && m.GetCustomAttributes(typeof(OperationContractAttribute), false).Length > 0);
							if (foundMethod != null) {
								compressAnnotationExists = foundMethod.GetCustomAttributes(typeof(TorveNor.ServiceLayer.Utilities.MethodCompressReplyAttribute), false).Length > 0;
							}
						}
					} 
					
					// contractTypeRef.BaseType becomes the API name passed to
					// ClientsProfiler.CreateApiCall in each wrapper.
					faccadeTypeDeclaration.Members.Add(
						CreateFaccadeMethod(contractTypeNamespace + "."+ clientTypeDecl.Name, serviceName, method, contractTypeRef.BaseType, serviceClientFactoryFullName, isSilverlight,compressAnnotationExists));
				}
			}
			return faccadeTypeDeclaration;
		}
		
		/// <summary>
		/// The wrapper copies the name, return type and parameter declarations from the client
		/// method, and its whole body is a single snippet statement. The emitted text must
		/// therefore compile as written in the generated file, using names such as log, WCFCallInfo
		/// and ClientsProfiler.
		/// </summary>
		private static CodeMemberMethod CreateFaccadeMethod(string wcfClientTypeName, string serviceName, CodeMemberMethod method, string contractTypeName, string serviceClientFactoryFullName, bool isSilverlight, bool createCompressSnippet) {
			CodeMemberMethod callerMethod = new CodeMemberMethod();
			callerMethod.Attributes = MemberAttributes.Public;
			callerMethod.Name = method.Name;
			callerMethod.ReturnType = method.ReturnType;
			callerMethod.Parameters.AddRange(method.Parameters);

			string wcfCallInfoSetup;
			StringBuilder wcfCallInfoSetupSB = new StringBuilder();
			// This block uses serviceUrl, which the outer snippet declares before inserting this
			// text inside its try, so the two builders must keep that order.
			wcfCallInfoSetupSB.AppendLine("WCFCallInfo callInfo = new WCFCallInfo();");
			wcfCallInfoSetupSB.AppendLine("callInfo.ServiceUrl = serviceUrl;");
			wcfCallInfoSetupSB.AppendLine(string.Format("callInfo.MethodName = \"{0}\";", method.Name));
			// A return type is recorded only for non-void methods; for example, an Int32 result
			// emits callInfo.ReturnType = typeof(System.Int32);.
			if(method.ReturnType != null && method.ReturnType.BaseType != typeof(void).FullName) {
				wcfCallInfoSetupSB.AppendLine(string.Format("callInfo.ReturnType = typeof({0});", GetTypeName(method.ReturnType)));
			}
			if (createCompressSnippet) {
				wcfCallInfoSetupSB.AppendLine("callInfo.CompressReply = true;");
			}
			
			wcfCallInfoSetupSB.AppendLine("List<WCFCallParameterInfo> parameterInfoList = new List<WCFCallParameterInfo>();");
			foreach(CodeParameterDeclarationExpression methodParam in method.Parameters) {
				// Each parameter becomes a WCFCallParameterInfo holding its name, type text and
				// value. For example, a parameter named id yields a local idParameter, so
				// parameter names must not clash with the snippet's own locals.
				wcfCallInfoSetupSB.AppendLine(string.Format("WCFCallParameterInfo {0}Parameter = new WCFCallParameterInfo(\"{0}\", typeof({1}), {0});", methodParam.Name, GetTypeName(methodParam.Type)));
				wcfCallInfoSetupSB.AppendLine(string.Format("parameterInfoList.Add({0}Parameter);", methodParam.Name));
			}
			wcfCallInfoSetupSB.AppendLine("callInfo.ParameterInfos = parameterInfoList.ToArray();");

			// Non-void methods return the MakeWCFCall result cast to the declared return type;
			// void methods call it and then return.
			if(method.ReturnType != null && method.ReturnType.BaseType != typeof(void).FullName) {
				wcfCallInfoSetupSB.AppendLine(string.Format("return ({0})WCFCallHelper.MakeWCFCall(callInfo);", GetTypeName(method.ReturnType)));
			}
			else {
				wcfCallInfoSetupSB.AppendLine("WCFCallHelper.MakeWCFCall(callInfo);");
				wcfCallInfoSetupSB.AppendLine("return;");
			}
			wcfCallInfoSetup = wcfCallInfoSetupSB.ToString();

			var wcfCallMethodInvocation = new StringBuilder();
			wcfCallMethodInvocation.AppendLine(string.Format("string callid = ClientsProfiler.CreateApiCall(\"{0}\",\"{1}\");", contractTypeName, method.Name));
			wcfCallMethodInvocation.AppendLine("System.ServiceModel.Channels.Binding binding;");
			// With no instance Binding or Url, the wrapper uses the factory's Binding and its
			// BaseUrl plus the service name with invalid characters stripped.
			wcfCallMethodInvocation.AppendLine("if (this.Binding == null)");
			wcfCallMethodInvocation.AppendLine("     binding = " + serviceClientFactoryFullName + ".Binding;");
			wcfCallMethodInvocation.AppendLine("else");
			wcfCallMethodInvocation.AppendLine("     binding = this.Binding;");
			wcfCallMethodInvocation.AppendLine("string serviceUrl;");
			wcfCallMethodInvocation.AppendLine("if (this.Url == null)");
			wcfCallMethodInvocation.AppendLine("     serviceUrl = " + serviceClientFactoryFullName + ".BaseUrl + \"" + TorveNor.StringUtils.StripInvalidCharactersFromLanguageName(serviceName) + "\";");
			wcfCallMethodInvocation.AppendLine("else");
			wcfCallMethodInvocation.AppendLine("     serviceUrl = this.Url;");
			wcfCallMethodInvocation.AppendLine("DateTime start = TorveNor.Utilities.DateUtilities.Now();");
			// The call runs inside try, where errors are logged and rethrown. The finally block
			// logs the elapsed seconds rounded to two places and ends the profiler call, whether
			// the call succeeded or failed.
			wcfCallMethodInvocation.AppendLine("try {");
			wcfCallMethodInvocation.AppendLine(string.Format("log.Debug( \"[CLIENT] [{0}] calling\");",method.Name));
			wcfCallMethodInvocation.AppendLine("ClientsProfiler.CallingApi(callid);");
			wcfCallMethodInvocation.AppendLine(wcfCallInfoSetup);
			wcfCallMethodInvocation.AppendLine("} catch(Exception ex) { ");
			wcfCallMethodInvocation.AppendLine(string.Format("log.Error( ex, \"[CLIENT] [{0}] error calling\");", method.Name));
			wcfCallMethodInvocation.AppendLine("throw;"); 
			wcfCallMethodInvocation.AppendLine("} finally {");
			wcfCallMethodInvocation.AppendLine(string.Format("log.Debug( \"[CLIENT] [{0}] [END] : \"+Math.Round((TorveNor.Utilities.DateUtilities.Now()-start).TotalSeconds, 2)+\"s\");", method.Name));
			wcfCallMethodInvocation.AppendLine("ClientsProfiler.Done(callid);"); 
			wcfCallMethodInvocation.AppendLine("}");


			string wcfCallMethodInvocationString = wcfCallMethodInvocation.ToString();
				
			callerMethod.Statements.Add(new CodeSnippetStatement(wcfCallMethodInvocationString));
			return callerMethod;
		}


		/// <summary>
		/// Builds call text from the parameter names. Normally the trailing comma is removed,
		/// giving Get(a,b). In Silverlight mode every name keeps its comma and null, null) is
		/// appended, giving Get(a,b,null, null) or Get(null, null) when there are no parameters.
		/// </summary>
		private static string BuildInvokation(CodeMemberMethod method, bool isSilverlight) {
			StringBuilder invokation = new StringBuilder();
			invokation.AppendFormat("{0}(", method.Name);
			foreach(CodeParameterDeclarationExpression typeMember in method.Parameters) {
				invokation.AppendFormat("{0},", typeMember.Name);
			}

			if(isSilverlight) {
				invokation.Append("null, null)");
			}
			else {
				if(method.Parameters.Count > 0)
					invokation.Remove(invokation.Length-1, 1);

				invokation.Append(")");
			}

			return invokation.ToString();
		}

		/// <summary>
		/// System.Nullable`1 becomes its argument's base name plus ?, for example System.Int32?,
		/// and that argument is not recursed into. Other generics drop the backtick arity and
		/// recurse, so List`1 of System.String gives
		/// System.Collections.Generic.List&lt;System.String&gt;. Anything else is BaseType
		/// unchanged. Any array rank of 1 or more appends a single [], so a two-dimensional array
		/// also prints as [].
		/// </summary>
		private static string GetTypeName(CodeTypeReference codeTypeReference) {
			string baseType = string.Empty;
			if(codeTypeReference.BaseType == "System.Nullable`1") {
				baseType = codeTypeReference.TypeArguments[0].BaseType+ "?";
				if(codeTypeReference.ArrayRank >= 1) {
					baseType += "[]";
				}
			}
			else if(codeTypeReference.BaseType.Contains("`")) {
				baseType = codeTypeReference.BaseType.Substring(0, codeTypeReference.BaseType.IndexOf("`"));
				List<string> typeArgsStrings = new List<string>();
				foreach(CodeTypeReference typeArg in codeTypeReference.TypeArguments) {
					typeArgsStrings.Add(GetTypeName(typeArg));
				}
				baseType += "<" + string.Join(",", typeArgsStrings.ToArray()) + ">";
				if(codeTypeReference.ArrayRank >= 1) {
					baseType += "[]";
				}
			}
			else {
				baseType = codeTypeReference.BaseType;
				if(codeTypeReference.ArrayRank >= 1) {
					baseType += "[]";
				}
			}

			return baseType;
		}
	}
}
