/*
 * Calls the remote designer repository service one operation at a time. Each public method packs
 * its arguments into a WCFCallInfo holding the operation name, the wire name, declared type and
 * value of each argument, and the endpoint. It hands that to WCFCallHelper.MakeWCFCall and casts
 * the result back to the method's return type. The endpoint is Url when it is set; otherwise it is
 * ServiceClientFactory.BaseUrl with the service name appended, and it is read afresh on every
 * call. Every method wraps the call in the same frame: a profiler entry, debug lines for start and
 * elapsed time, and an error log followed by a rethrow. The client keeps nothing between calls, so
 * any multi-step sequence, such as starting a checkin and later committing it, has to be carried
 * by the caller.
 */
namespace Decisions.DesignerRepository {
    using TorveNor;
    using TorveNor.Utilities;

    using System.Collections.Generic;
    using TorveNor.Net;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    /// <summary>
    /// Each method blocks until WCFCallHelper.MakeWCFCall returns or throws; the class has no
    /// asynchronous variants. Every operation is virtual, so a subclass can intercept a single
    /// call, for example to substitute a result, without touching the others. The only instance
    /// state is the log and the two settings below, so one client can serve any number of calls in
    /// any order.
    /// </summary>
    public class DesignerRepositoryServiceClient {

        /// <summary>
        /// One Log per client instance, named after the class. Every method writes its start line,
        /// its error line and its elapsed-time line through it, each tagged with the operation name
        /// in brackets, so interleaved lines from different operations can still be told apart by
        /// that tag.
        /// </summary>
        private Log log = new Log("DesignerRepositoryServiceClient");

        /// <summary>
        /// Endpoint override. While it is null, each call builds the default address from
        /// ServiceClientFactory.BaseUrl instead, so a client that never sets it follows whatever
        /// base the factory holds at the time of each call.
        /// </summary>
        private string url;
        private System.ServiceModel.Channels.Binding binding;

        /// <summary>
        /// No check is made on assignment. Each method reads Url once at entry, so a new value
        /// takes effect from the next call that starts after it is set. Assigning null again
        /// restores the factory-derived default.
        /// </summary>
        public virtual string Url {
            get {
                return this.url;
            }
            set {
                this.url = value;
            }
        }

        public virtual System.ServiceModel.Channels.Binding Binding {
            get {
                return this.binding;
            }
            set {
                this.binding = value;
            }
        }

        /// <summary>
        /// Lists modules for the given user context as a string array. This method shows the shape
        /// that every method below repeats: resolve the endpoint, start timing and profiling,
        /// describe the call, invoke it, cast the result, then log the end and close the profiler
        /// entry whatever happened. If the helper returns null, the cast passes it through as null,
        /// so a caller cannot rely on getting an empty array instead.
        /// </summary>
        public virtual string[] GetModules(TorveNor.ServiceLayer.Utilities.AbstractUserContext context) {
            // Opens a profiler entry keyed by the service interface name and the operation name.
            // The returned id ties together the CallingApi and Done calls below. Because this line
            // runs before the try, a failure here leaves no entry to close, and the finally block
            // is never reached.
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModules");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            // Only null selects the default. The base and the service name are joined exactly as
            // they are, with no separator added. A BaseUrl ending in "/services/" therefore yields
            // ".../services/DesignerRepositoryService", while a base without the trailing slash
            // would have the two run together.
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            // The start time is taken after the endpoint is chosen and before the try. The elapsed
            // figure logged in finally therefore covers building the parameters, the remote call
            // and the cast, but not the profiler setup above.
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                // Start marker. It pairs with the [END] line in finally, which is written both
                // when the call succeeds and when it throws.
                this.log.Debug("[CLIENT] [GetModules] calling");
                // Marks the profiler entry as now waiting on the remote API. This happens inside
                // the try, so Done in finally closes the entry even if this step or anything after
                // it fails.
                ClientsProfiler.CallingApi(pinpointParentId);
                // A fresh call description is built for every invocation and never stored. Two
                // calls running at once on the same client therefore never share this object.
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                // The wire operation name is a string literal, kept apart from the C# method name
                // and from the labels given to the profiler and the log. Renaming any one of these
                // copies leaves the others unchanged.
                info.MethodName = "GetModules";
                // Tells the helper which result type is expected. It has to agree with the cast on
                // the return line; a mismatch surfaces as an InvalidCastException there, which the
                // catch below logs and rethrows like any other failure.
                info.ReturnType = typeof(string[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                // Each argument is wrapped with its wire name, its declared parameter type and its
                // value. The recorded type is the abstract base even when a derived context object
                // is passed. Because the type is given explicitly rather than read from the value,
                // a null context still carries one.
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                // ToArray fixes the arguments in the order they were added, which is the order of
                // the method signature.
                info.ParameterInfos = parameters.ToArray();
                // The cast runs inside the try, so a failed conversion is handled exactly like a
                // failed call. The finally block runs only after this return value has been
                // computed, so the logged elapsed time includes the cast.
                return ((string[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                // Any exception, whether it comes from the helper, from the cast or from the
                // profiler call inside the try, is logged here with its operation tag. Since catch
                // runs before finally, the error line always appears before the matching [END]
                // line.
                this.log.Error(ex, "[CLIENT] [GetModules] error calling");
                // A bare throw rethrows the same exception object with its original stack trace,
                // so callers see the real failure rather than a wrapper. Nothing is swallowed,
                // retried or translated on this path.
                throw;
            }
            finally {
                // The elapsed seconds are rounded to two places with Math.Round's default
                // midpoint-to-even rule, so 1.23456 becomes 1.23 and 0.125 becomes 0.12, and "s"
                // is appended. The number is turned into text with the current culture, so some
                // locales print a comma as the decimal mark.
                this.log.Debug(("[CLIENT] [GetModules] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                // Closes the profiler entry opened at the top. Being in finally, it runs on
                // success, on failure, and after the return value has been produced.
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Has the same single-argument shape as GetModules but calls a different operation and
        /// gets ModuleDetails[] back rather than plain names. Only the operation name, the
        /// ReturnType and the cast differ from GetModules, so a change to the result type has to be
        /// made in both of the places that name it.
        /// </summary>
        public virtual ModuleDetails[] GetModulesForAppStore(TorveNor.ServiceLayer.Utilities.AbstractUserContext context) {
            // The profiler entry is labelled GetModulesForAppStore, the same literal used for
            // MethodName and in the log tags. The three are typed out separately and none is
            // derived from another.
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModulesForAppStore");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            // Each method resolves the endpoint on its own instead of sharing a cached value. A
            // Url change made while another call is already running therefore affects this call
            // only if the change happens before this line reads Url.
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModulesForAppStore] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetModulesForAppStore";
                // ModuleDetails[] appears here and again in the cast on the return line; the two
                // must stay identical.
                info.ReturnType = typeof(ModuleDetails[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((ModuleDetails[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModulesForAppStore] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModulesForAppStore] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Lists the branch names of one module. moduleName is passed through without any check, so
        /// a null or unknown name reaches the service unchanged. Whatever the service does with it,
        /// including failing, comes back here as a logged rethrow.
        /// </summary>
        public virtual string[] GetBranches(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetBranches");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetBranches] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetBranches";
                info.ReturnType = typeof(string[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                // Sent second, after context. Every method in this client that takes a module
                // sends it under the wire name moduleName.
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                info.ParameterInfos = parameters.ToArray();
                // Returns string[] just as GetModules does; the two differ only in the operation
                // name and the extra moduleName argument.
                return ((string[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetBranches] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetBranches] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Lists the resource files of one module on one branch as ModuleInfoFile[]. This is the
        /// unpinned variant: the AsOfRevision and AsOfDate methods below send the same first three
        /// arguments and add one more to name an earlier point.
        /// </summary>
        public virtual ModuleInfoFile[] GetModuleResources(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModuleResources");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModuleResources] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                // Built the same way as in every other method; only the fields set on it and the
                // parameters added below differ between operations.
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetModuleResources";
                info.ReturnType = typeof(ModuleInfoFile[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                // branchName is sent third. The three GetModuleResources methods all begin with
                // context, moduleName and branchName, in that order.
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((ModuleInfoFile[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModuleResources] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModuleResources] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Same as GetModuleResources but pinned to a revision. The revisionId is an opaque string
        /// to this client, which neither parses nor validates it, so its form is whatever the
        /// service issued or expects.
        /// </summary>
        public virtual ModuleInfoFile[] GetModuleResourcesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModuleResourcesAsOfRevision");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                // The default endpoint is the same for every operation in this client; operations
                // are told apart only by MethodName, never by the address.
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModuleResourcesAsOfRevision] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetModuleResourcesAsOfRevision";
                info.ReturnType = typeof(ModuleInfoFile[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // Appended last, after branchName, so the first three entries line up with the
                // unpinned variant.
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((ModuleInfoFile[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModuleResourcesAsOfRevision] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModuleResourcesAsOfRevision] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Date-pinned variant of GetModuleResources. The DateTime is sent exactly as given, with
        /// its Kind untouched. This client converts it neither to UTC nor to local time, so the
        /// caller decides which clock the value is read against.
        /// </summary>
        public virtual ModuleInfoFile[] GetModuleResourcesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, System.DateTime dateTime) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModuleResourcesAsOfDate");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            // Timing uses DateUtilities.Now for both the start and the end, so the measured
            // difference does not depend on which time zone that source reports in.
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModuleResourcesAsOfDate] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetModuleResourcesAsOfDate";
                info.ReturnType = typeof(ModuleInfoFile[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // The DateTime is boxed into the parameter info, with System.DateTime as its
                // declared type and dateTime as its wire name. Other date-pinned methods use
                // different wire names for their date argument.
                WCFCallParameterInfo dateTimeParameter = new WCFCallParameterInfo("dateTime", typeof(System.DateTime), dateTime);
                parameters.Add(dateTimeParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((ModuleInfoFile[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModuleResourcesAsOfDate] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModuleResourcesAsOfDate] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Fetches a single ModuleInfo for one module and branch, where the resource methods above
        /// return arrays. With the same parameters, it is one of the two calls that yield a
        /// ModuleInfo.
        /// </summary>
        public virtual ModuleInfo GetModuleInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModuleInfo");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModuleInfo] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetModuleInfo";
                // The single-object ReturnType must match the ModuleInfo cast on the return line,
                // just as the array methods keep their element types in step.
                info.ReturnType = typeof(ModuleInfo);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                info.ParameterInfos = parameters.ToArray();
                // A null reply passes through the cast as null, so callers should check the result
                // before dereferencing it.
                return ((ModuleInfo)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModuleInfo] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModuleInfo] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Takes exactly the same parameters and returns the same type as GetModuleInfo. Only the
        /// operation name differs, so the two calls are told apart solely by MethodName and by
        /// their profiler and log labels.
        /// </summary>
        public virtual ModuleInfo GetModuleGeneralInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModuleGeneralInfo");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModuleGeneralInfo] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                // This string is the only thing that makes the wire call differ from
                // GetModuleInfo's. Copying that method without changing this literal would send
                // the same operation name twice.
                info.MethodName = "GetModuleGeneralInfo";
                info.ReturnType = typeof(ModuleInfo);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((ModuleInfo)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModuleGeneralInfo] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModuleGeneralInfo] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Fetches checkin records for one item, named by module, branch, a type name and an id, as
        /// FileCheckinInfo[]. typeName and id are adjacent string parameters, so swapping them at a
        /// call site still compiles and is sent exactly as given.
        /// </summary>
        public virtual FileCheckinInfo[] GetCheckinData(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string typeName, string id) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetCheckinData");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetCheckinData] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetCheckinData";
                info.ReturnType = typeof(FileCheckinInfo[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // The wire name here is typeName. GetPreview and GetModuleFile send a parameter
                // called type in the same position, so the two spellings are not interchangeable
                // when copying code between them.
                WCFCallParameterInfo typeNameParameter = new WCFCallParameterInfo("typeName", typeof(string), typeName);
                parameters.Add(typeNameParameter);
                WCFCallParameterInfo idParameter = new WCFCallParameterInfo("id", typeof(string), id);
                parameters.Add(idParameter);
                info.ParameterInfos = parameters.ToArray();
                // Each call describes its arguments from scratch, so adding a parameter here means
                // adding both the C# parameter and a matching WCFCallParameterInfo with its
                // literal name.
                return ((FileCheckinInfo[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetCheckinData] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetCheckinData] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Asks the service to remove a module by name. Void methods never set ReturnType and
        /// discard whatever MakeWCFCall returns, so success is signalled only by the absence of an
        /// exception.
        /// </summary>
        public virtual void RemoveModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "RemoveModule");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [RemoveModule] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                // No ReturnType is assigned on this description, unlike in the methods that return
                // data.
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "RemoveModule";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                info.ParameterInfos = parameters.ToArray();
                // The result is ignored; a failure shows up only as an exception thrown from this
                // call.
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [RemoveModule] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [RemoveModule] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Creates a module by name. Unlike the read methods it also sends a SessionClientInfo,
        /// placed second between context and moduleName. Every method in this client that takes a
        /// session keeps it in that second slot.
        /// </summary>
        public virtual void CreateModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "CreateModule");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [CreateModule] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "CreateModule";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                // SessionClientInfo is recorded as the declared type even when sessionInfo is
                // null, because the type is passed explicitly rather than read from the value.
                WCFCallParameterInfo sessionInfoParameter = new WCFCallParameterInfo("sessionInfo", typeof(SessionClientInfo), sessionInfo);
                parameters.Add(sessionInfoParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                info.ParameterInfos = parameters.ToArray();
                // As with the other void calls, the call either completes or throws; nothing here
                // checks whether the module already existed.
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [CreateModule] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [CreateModule] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Creates branchName in moduleName, using fromBranch as the source. The source branch
        /// comes before the new branch name both in the signature and on the wire. Both are plain
        /// strings, so the compiler cannot catch the two being swapped.
        /// </summary>
        public virtual void CreateBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string branchName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "CreateBranch");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [CreateBranch] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "CreateBranch";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo sessionInfoParameter = new WCFCallParameterInfo("sessionInfo", typeof(SessionClientInfo), sessionInfo);
                parameters.Add(sessionInfoParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                // fromBranch goes out ahead of branchName, exactly as in the signature.
                WCFCallParameterInfo fromBranchParameter = new WCFCallParameterInfo("fromBranch", typeof(string), fromBranch);
                parameters.Add(fromBranchParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                info.ParameterInfos = parameters.ToArray();
                // Nothing is returned; whether the new branch exists afterwards has to be learned
                // with a separate call such as GetBranches.
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [CreateBranch] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [CreateBranch] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Same as CreateBranch, with fromRevision appended as the last argument. The first five
        /// arguments are built exactly as in CreateBranch, so the two calls differ only in the
        /// operation name and this trailing revision string.
        /// </summary>
        public virtual void CreateBranchFromRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string branchName, string fromRevision) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "CreateBranchFromRevision");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [CreateBranchFromRevision] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "CreateBranchFromRevision";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo sessionInfoParameter = new WCFCallParameterInfo("sessionInfo", typeof(SessionClientInfo), sessionInfo);
                parameters.Add(sessionInfoParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo fromBranchParameter = new WCFCallParameterInfo("fromBranch", typeof(string), fromBranch);
                parameters.Add(fromBranchParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // Appended last, so the earlier positions keep the CreateBranch order of context,
                // session, module, source branch, new branch.
                WCFCallParameterInfo fromRevisionParameter = new WCFCallParameterInfo("fromRevision", typeof(string), fromRevision);
                parameters.Add(fromRevisionParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [CreateBranchFromRevision] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [CreateBranchFromRevision] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Fetches preview content for one item of a module branch as FileData. GetPreview and
        /// GetModuleFile share the same five parameters and wire names and differ only in their
        /// operation name. The AsOfRevision and AsOfDate variants of both add one trailing
        /// argument.
        /// </summary>
        public virtual TorveNor.Data.DataTypes.FileData GetPreview(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetPreview");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetPreview] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetPreview";
                // FileData is named by its full namespace both here and in the cast, so the two
                // must be edited together.
                info.ReturnType = typeof(TorveNor.Data.DataTypes.FileData);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                WCFCallParameterInfo typeParameter = new WCFCallParameterInfo("type", typeof(string), type);
                parameters.Add(typeParameter);
                WCFCallParameterInfo idParameter = new WCFCallParameterInfo("id", typeof(string), id);
                parameters.Add(idParameter);
                info.ParameterInfos = parameters.ToArray();
                // A null reply passes through the cast as null, for example for an item with
                // nothing to return, so callers should check the result before reading from it.
                return ((TorveNor.Data.DataTypes.FileData)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetPreview] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetPreview] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Revision-pinned preview. The extra argument travels under the wire name asOfRevisionId,
        /// not the revisionId used by the resource and checkin methods, so the two spellings must
        /// not be mixed up when copying code.
        /// </summary>
        public virtual TorveNor.Data.DataTypes.FileData GetPreviewAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetPreviewAsOfRevision");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetPreviewAsOfRevision] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetPreviewAsOfRevision";
                info.ReturnType = typeof(TorveNor.Data.DataTypes.FileData);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                WCFCallParameterInfo typeParameter = new WCFCallParameterInfo("type", typeof(string), type);
                parameters.Add(typeParameter);
                WCFCallParameterInfo idParameter = new WCFCallParameterInfo("id", typeof(string), id);
                parameters.Add(idParameter);
                // Appended after id, making six arguments in signature order.
                WCFCallParameterInfo asOfRevisionIdParameter = new WCFCallParameterInfo("asOfRevisionId", typeof(string), asOfRevisionId);
                parameters.Add(asOfRevisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((TorveNor.Data.DataTypes.FileData)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetPreviewAsOfRevision] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetPreviewAsOfRevision] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Date-pinned preview. Its DateTime goes out under the wire name asOfDate. The
        /// module-resource variant uses dateTime and the reference and checkout variants use date,
        /// so each literal has to stay exactly as written for its own operation.
        /// </summary>
        public virtual TorveNor.Data.DataTypes.FileData GetPreviewAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, System.DateTime asOfDate) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetPreviewAsOfDate");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetPreviewAsOfDate] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetPreviewAsOfDate";
                info.ReturnType = typeof(TorveNor.Data.DataTypes.FileData);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                WCFCallParameterInfo typeParameter = new WCFCallParameterInfo("type", typeof(string), type);
                parameters.Add(typeParameter);
                WCFCallParameterInfo idParameter = new WCFCallParameterInfo("id", typeof(string), id);
                parameters.Add(idParameter);
                // Boxed with System.DateTime as its declared type; the Kind the caller set is kept
                // as it is.
                WCFCallParameterInfo asOfDateParameter = new WCFCallParameterInfo("asOfDate", typeof(System.DateTime), asOfDate);
                parameters.Add(asOfDateParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((TorveNor.Data.DataTypes.FileData)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetPreviewAsOfDate] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetPreviewAsOfDate] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Fetches the stored content of one item as FileData, with the same five arguments as
        /// GetPreview. The only thing that separates the two is MethodName, so a copy of either
        /// must change that literal.
        /// </summary>
        public virtual TorveNor.Data.DataTypes.FileData GetModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModuleFile");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModuleFile] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetModuleFile";
                // Same result type as the preview calls, so the same cast applies on the return
                // line.
                info.ReturnType = typeof(TorveNor.Data.DataTypes.FileData);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                WCFCallParameterInfo typeParameter = new WCFCallParameterInfo("type", typeof(string), type);
                parameters.Add(typeParameter);
                WCFCallParameterInfo idParameter = new WCFCallParameterInfo("id", typeof(string), id);
                parameters.Add(idParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((TorveNor.Data.DataTypes.FileData)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModuleFile] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModuleFile] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Revision-pinned module file. It uses the same asOfRevisionId wire name as
        /// GetPreviewAsOfRevision, and its arguments are built in the same order.
        /// </summary>
        public virtual TorveNor.Data.DataTypes.FileData GetModuleFileAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModuleFileAsOfRevision");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModuleFileAsOfRevision] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetModuleFileAsOfRevision";
                info.ReturnType = typeof(TorveNor.Data.DataTypes.FileData);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                WCFCallParameterInfo typeParameter = new WCFCallParameterInfo("type", typeof(string), type);
                parameters.Add(typeParameter);
                WCFCallParameterInfo idParameter = new WCFCallParameterInfo("id", typeof(string), id);
                parameters.Add(idParameter);
                // Sent last; the revision string is passed through without any check.
                WCFCallParameterInfo asOfRevisionIdParameter = new WCFCallParameterInfo("asOfRevisionId", typeof(string), asOfRevisionId);
                parameters.Add(asOfRevisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((TorveNor.Data.DataTypes.FileData)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModuleFileAsOfRevision] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModuleFileAsOfRevision] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Date-pinned module file. Its trailing DateTime uses the same asOfDate wire name as the
        /// preview variant, and the value is passed through without conversion.
        /// </summary>
        public virtual TorveNor.Data.DataTypes.FileData GetModuleFileAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, System.DateTime asOfDate) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModuleFileAsOfDate");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            // Timing starts only after the endpoint is resolved; the profiler entry opened just
            // above is closed in finally whether or not the call completes.
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModuleFileAsOfDate] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetModuleFileAsOfDate";
                info.ReturnType = typeof(TorveNor.Data.DataTypes.FileData);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                WCFCallParameterInfo typeParameter = new WCFCallParameterInfo("type", typeof(string), type);
                parameters.Add(typeParameter);
                WCFCallParameterInfo idParameter = new WCFCallParameterInfo("id", typeof(string), id);
                parameters.Add(idParameter);
                WCFCallParameterInfo asOfDateParameter = new WCFCallParameterInfo("asOfDate", typeof(System.DateTime), asOfDate);
                parameters.Add(asOfDateParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((TorveNor.Data.DataTypes.FileData)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModuleFileAsOfDate] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModuleFileAsOfDate] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Applies a tag to a module branch, sending a RepositoryState value and a name. With six
        /// arguments it is one of the longer void calls. The state goes out under its declared type
        /// RepositoryState, and name comes last.
        /// </summary>
        public virtual void TagModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, RepositoryState state, string name) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "TagModule");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [TagModule] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "TagModule";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo sessionInfoParameter = new WCFCallParameterInfo("sessionInfo", typeof(SessionClientInfo), sessionInfo);
                parameters.Add(sessionInfoParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // The declared type here is RepositoryState; like every other argument, the value
                // is handed over without inspection.
                WCFCallParameterInfo stateParameter = new WCFCallParameterInfo("state", typeof(RepositoryState), state);
                parameters.Add(stateParameter);
                WCFCallParameterInfo nameParameter = new WCFCallParameterInfo("name", typeof(string), name);
                parameters.Add(nameParameter);
                info.ParameterInfos = parameters.ToArray();
                // Nothing comes back, so there is no way from this call to see what tag was
                // recorded.
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [TagModule] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [TagModule] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Starts a checkin on a module branch with free-text notes and returns a string from the
        /// service. The client keeps no record of it. If later calls such as Commit, Cancel,
        /// UpdateModuleFile or DeleteModuleFile are meant to receive it as their revisionId, the
        /// caller has to hold onto it.
        /// </summary>
        public virtual string StartCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string notes) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "StartCheckin");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [StartCheckin] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "StartCheckin";
                // A single string result. It must match the (string) cast on the return line.
                info.ReturnType = typeof(string);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo sessionInfoParameter = new WCFCallParameterInfo("sessionInfo", typeof(SessionClientInfo), sessionInfo);
                parameters.Add(sessionInfoParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // Notes are sent as given; null is allowed as far as this client is concerned.
                WCFCallParameterInfo notesParameter = new WCFCallParameterInfo("notes", typeof(string), notes);
                parameters.Add(notesParameter);
                info.ParameterInfos = parameters.ToArray();
                // A null reply casts to null without error, so the caller sees null rather than an
                // exception.
                return ((string)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [StartCheckin] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [StartCheckin] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Commits using only context and revisionId. No module or branch name travels with this
        /// call, so the revision string is the only thing in it that could identify the work being
        /// committed.
        /// </summary>
        public virtual void Commit(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "Commit");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [Commit] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "Commit";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                // The same revisionId wire name is used by CommitForceSync, Cancel,
                // DeleteModuleFile and the update calls.
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [Commit] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [Commit] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Commit with an extra bool sync. The flag is boxed and sent with bool as its declared
        /// type, so both true and false are transmitted explicitly rather than left out.
        /// </summary>
        public virtual void CommitForceSync(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, bool sync) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "CommitForceSync");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [CommitForceSync] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "CommitForceSync";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                // Added after revisionId; this is the only argument that separates it from Commit
                // on the wire, besides the operation name.
                WCFCallParameterInfo syncParameter = new WCFCallParameterInfo("sync", typeof(bool), sync);
                parameters.Add(syncParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [CommitForceSync] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [CommitForceSync] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Same two arguments as Commit under a different operation name. Passing the same
        /// revisionId to both is possible from this client's side; the client does not track which
        /// one was called.
        /// </summary>
        public virtual void Cancel(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "Cancel");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [Cancel] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "Cancel";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                // Void, like Commit. The call completes or throws, and any result value is
                // discarded.
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [Cancel] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [Cancel] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Removes one item within a revision, sending revisionId first and then typeName and id.
        /// Unlike the read methods it sends no module or branch name, so the item is identified by
        /// the revision string together with the type name and id.
        /// </summary>
        public virtual void DeleteModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string typeName, string id) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "DeleteModuleFile");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [DeleteModuleFile] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "DeleteModuleFile";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                // Uses the typeName spelling, matching GetCheckinData rather than the type
                // spelling of the preview calls.
                WCFCallParameterInfo typeNameParameter = new WCFCallParameterInfo("typeName", typeof(string), typeName);
                parameters.Add(typeNameParameter);
                WCFCallParameterInfo idParameter = new WCFCallParameterInfo("id", typeof(string), id);
                parameters.Add(idParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [DeleteModuleFile] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [DeleteModuleFile] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Uploads one item into a revision, with nine arguments in this order: context,
        /// revisionId, fromRevisionId, typeName, id, entityName, path, data and previewData. Seven
        /// of them are strings and the last two are both FileData, so reordering arguments at a
        /// call site compiles silently and sends each value under the wrong wire name.
        /// </summary>
        public virtual void UpdateModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, TorveNor.Data.DataTypes.FileData data, TorveNor.Data.DataTypes.FileData previewData) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "UpdateModuleFile");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [UpdateModuleFile] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "UpdateModuleFile";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                // fromRevisionId sits directly after revisionId; both are strings, so keep them
                // apart carefully at call sites.
                WCFCallParameterInfo fromRevisionIdParameter = new WCFCallParameterInfo("fromRevisionId", typeof(string), fromRevisionId);
                parameters.Add(fromRevisionIdParameter);
                WCFCallParameterInfo typeNameParameter = new WCFCallParameterInfo("typeName", typeof(string), typeName);
                parameters.Add(typeNameParameter);
                WCFCallParameterInfo idParameter = new WCFCallParameterInfo("id", typeof(string), id);
                parameters.Add(idParameter);
                WCFCallParameterInfo entityNameParameter = new WCFCallParameterInfo("entityName", typeof(string), entityName);
                parameters.Add(entityNameParameter);
                WCFCallParameterInfo pathParameter = new WCFCallParameterInfo("path", typeof(string), path);
                parameters.Add(pathParameter);
                // Content and preview are two separate FileData arguments, each with its own wire
                // name, and either may be null as far as this client is concerned.
                WCFCallParameterInfo dataParameter = new WCFCallParameterInfo("data", typeof(TorveNor.Data.DataTypes.FileData), data);
                parameters.Add(dataParameter);
                WCFCallParameterInfo previewDataParameter = new WCFCallParameterInfo("previewData", typeof(TorveNor.Data.DataTypes.FileData), previewData);
                parameters.Add(previewDataParameter);
                info.ParameterInfos = parameters.ToArray();
                // Nothing is returned; the upload is confirmed only by the call not throwing.
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [UpdateModuleFile] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [UpdateModuleFile] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Takes exactly the same nine arguments in the same order as UpdateModuleFile; only the
        /// operation name differs. Any change to the argument list of one should be mirrored in the
        /// other to keep the two calls aligned.
        /// </summary>
        public virtual void ForceUpdateModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, TorveNor.Data.DataTypes.FileData data, TorveNor.Data.DataTypes.FileData previewData) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "ForceUpdateModuleFile");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [ForceUpdateModuleFile] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                // This literal is the sole difference on the wire between this call and
                // UpdateModuleFile.
                info.MethodName = "ForceUpdateModuleFile";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                WCFCallParameterInfo fromRevisionIdParameter = new WCFCallParameterInfo("fromRevisionId", typeof(string), fromRevisionId);
                parameters.Add(fromRevisionIdParameter);
                WCFCallParameterInfo typeNameParameter = new WCFCallParameterInfo("typeName", typeof(string), typeName);
                parameters.Add(typeNameParameter);
                WCFCallParameterInfo idParameter = new WCFCallParameterInfo("id", typeof(string), id);
                parameters.Add(idParameter);
                WCFCallParameterInfo entityNameParameter = new WCFCallParameterInfo("entityName", typeof(string), entityName);
                parameters.Add(entityNameParameter);
                WCFCallParameterInfo pathParameter = new WCFCallParameterInfo("path", typeof(string), path);
                parameters.Add(pathParameter);
                WCFCallParameterInfo dataParameter = new WCFCallParameterInfo("data", typeof(TorveNor.Data.DataTypes.FileData), data);
                parameters.Add(dataParameter);
                WCFCallParameterInfo previewDataParameter = new WCFCallParameterInfo("previewData", typeof(TorveNor.Data.DataTypes.FileData), previewData);
                parameters.Add(previewDataParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [ForceUpdateModuleFile] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [ForceUpdateModuleFile] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Describes what a merge from sourceBranchName into destinationBranchName of one module
        /// would involve, as ResourceCheckinInfo[]. Here the context is sent under the wire name
        /// userContext rather than context, matching this method's parameter name.
        /// </summary>
        public virtual ResourceCheckinInfo[] GetMergeInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string moduleName, string sourceBranchName, string destinationBranchName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetMergeInfo");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetMergeInfo] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetMergeInfo";
                info.ReturnType = typeof(ResourceCheckinInfo[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                // The wire name userContext is used only by this method, MergeToBranch and Ping;
                // the other methods send context.
                WCFCallParameterInfo userContextParameter = new WCFCallParameterInfo("userContext", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), userContext);
                parameters.Add(userContextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo sourceBranchNameParameter = new WCFCallParameterInfo("sourceBranchName", typeof(string), sourceBranchName);
                parameters.Add(sourceBranchNameParameter);
                // Destination is sent after source. Both are strings, so the direction of the
                // merge depends entirely on the argument order at the call site.
                WCFCallParameterInfo destinationBranchNameParameter = new WCFCallParameterInfo("destinationBranchName", typeof(string), destinationBranchName);
                parameters.Add(destinationBranchNameParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((ResourceCheckinInfo[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetMergeInfo] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetMergeInfo] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Merges the given resources from the source branch into the destination branch.
        /// resourcesToMerge has the same type that GetMergeInfo returns, so its result, or a
        /// filtered copy of it, can be passed straight back. The array is sent as a single
        /// argument, and this code does not check it for null or emptiness.
        /// </summary>
        public virtual void MergeToBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string moduleName, string sourceBranchName, string destinationBranchName, ResourceCheckinInfo[] resourcesToMerge) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "MergeToBranch");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [MergeToBranch] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "MergeToBranch";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo userContextParameter = new WCFCallParameterInfo("userContext", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), userContext);
                parameters.Add(userContextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo sourceBranchNameParameter = new WCFCallParameterInfo("sourceBranchName", typeof(string), sourceBranchName);
                parameters.Add(sourceBranchNameParameter);
                WCFCallParameterInfo destinationBranchNameParameter = new WCFCallParameterInfo("destinationBranchName", typeof(string), destinationBranchName);
                parameters.Add(destinationBranchNameParameter);
                // The whole array is one parameter, declared as ResourceCheckinInfo[]; its
                // elements are not validated here.
                WCFCallParameterInfo resourcesToMergeParameter = new WCFCallParameterInfo("resourcesToMerge", typeof(ResourceCheckinInfo[]), resourcesToMerge);
                parameters.Add(resourcesToMergeParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [MergeToBranch] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [MergeToBranch] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Copies one item, named by type and id, from fromBranch to toBranch within a module, with
        /// sessionInfo in second place. Seven arguments: four adjacent strings follow moduleName,
        /// so fromBranch and toBranch can be transposed silently at a call site.
        /// </summary>
        public virtual void CopyToBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string toBranch, string type, string id) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "CopyToBranch");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [CopyToBranch] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "CopyToBranch";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo sessionInfoParameter = new WCFCallParameterInfo("sessionInfo", typeof(SessionClientInfo), sessionInfo);
                parameters.Add(sessionInfoParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo fromBranchParameter = new WCFCallParameterInfo("fromBranch", typeof(string), fromBranch);
                parameters.Add(fromBranchParameter);
                // The source branch goes first and the target second, in the same order as
                // CreateBranch's source-then-new convention.
                WCFCallParameterInfo toBranchParameter = new WCFCallParameterInfo("toBranch", typeof(string), toBranch);
                parameters.Add(toBranchParameter);
                WCFCallParameterInfo typeParameter = new WCFCallParameterInfo("type", typeof(string), type);
                parameters.Add(typeParameter);
                WCFCallParameterInfo idParameter = new WCFCallParameterInfo("id", typeof(string), id);
                parameters.Add(idParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [CopyToBranch] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [CopyToBranch] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Reverts a single checkin identified by revisionId on a module branch. Unlike the
        /// rollback calls below it sends no SessionClientInfo, only context, module, branch and
        /// revision.
        /// </summary>
        public virtual void RevertCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "RevertCheckin");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [RevertCheckin] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "RevertCheckin";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // Sent last, after branchName.
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [RevertCheckin] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [RevertCheckin] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Rolls a module branch back to the revision named by toRevisionId, with sessionInfo in
        /// second place. It differs from RevertCheckin in its operation name, in carrying a
        /// session, and in the wire name of the revision argument.
        /// </summary>
        public virtual void RollbackModuleToRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string toRevisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "RollbackModuleToRevision");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [RollbackModuleToRevision] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "RollbackModuleToRevision";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo sessionInfoParameter = new WCFCallParameterInfo("sessionInfo", typeof(SessionClientInfo), sessionInfo);
                parameters.Add(sessionInfoParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // The wire name is toRevisionId, distinct from revisionId elsewhere.
                WCFCallParameterInfo toRevisionIdParameter = new WCFCallParameterInfo("toRevisionId", typeof(string), toRevisionId);
                parameters.Add(toRevisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [RollbackModuleToRevision] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [RollbackModuleToRevision] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Date-based counterpart of RollbackModuleToRevision. Its DateTime travels under the wire
        /// name revisionDate, another spelling among the date parameters in this client, and the
        /// value is not converted.
        /// </summary>
        public virtual void RollbackModuleToDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, System.DateTime revisionDate) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "RollbackModuleToDate");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [RollbackModuleToDate] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "RollbackModuleToDate";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo sessionInfoParameter = new WCFCallParameterInfo("sessionInfo", typeof(SessionClientInfo), sessionInfo);
                parameters.Add(sessionInfoParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // Boxed DateTime with System.DateTime as its declared type; the Kind is kept as
                // supplied.
                WCFCallParameterInfo revisionDateParameter = new WCFCallParameterInfo("revisionDate", typeof(System.DateTime), revisionDate);
                parameters.Add(revisionDateParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [RollbackModuleToDate] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [RollbackModuleToDate] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Fetches checkin records for a module branch as ModuleCheckinInfo[]. count is boxed and
        /// sent with int as its declared type without any check, so zero, negative or very large
        /// values reach the service unchanged.
        /// </summary>
        public virtual ModuleCheckinInfo[] GetCheckinInfos(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, int count) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetCheckinInfos");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetCheckinInfos] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetCheckinInfos";
                info.ReturnType = typeof(ModuleCheckinInfo[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // The only method here that takes an int; it is boxed when placed in the parameter
                // info.
                WCFCallParameterInfo countParameter = new WCFCallParameterInfo("count", typeof(int), count);
                parameters.Add(countParameter);
                info.ParameterInfos = parameters.ToArray();
                // As with the other array results, a null reply passes through the cast as null.
                return ((ModuleCheckinInfo[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetCheckinInfos] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetCheckinInfos] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Same record type as GetCheckinInfos, selected by a revision string instead of a count.
        /// The revision is sent as the fourth argument under the wire name revisionId.
        /// </summary>
        public virtual ModuleCheckinInfo[] GetCheckinInfosAfterRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetCheckinInfosAfterRevision");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetCheckinInfosAfterRevision] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetCheckinInfosAfterRevision";
                info.ReturnType = typeof(ModuleCheckinInfo[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                // The cast and the ReturnType both name ModuleCheckinInfo[], the same as for the
                // two sibling methods.
                return ((ModuleCheckinInfo[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetCheckinInfosAfterRevision] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetCheckinInfosAfterRevision] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Date-selected variant of GetCheckinInfos, using the wire name date for its DateTime. The
        /// value is sent as given, whatever its Kind.
        /// </summary>
        public virtual ModuleCheckinInfo[] GetCheckinInfosAfterDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, System.DateTime date) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetCheckinInfosAfterDate");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetCheckinInfosAfterDate] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetCheckinInfosAfterDate";
                info.ReturnType = typeof(ModuleCheckinInfo[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // Placed fourth, after branchName, mirroring the revision variant.
                WCFCallParameterInfo dateParameter = new WCFCallParameterInfo("date", typeof(System.DateTime), date);
                parameters.Add(dateParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((ModuleCheckinInfo[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetCheckinInfosAfterDate] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetCheckinInfosAfterDate] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Lists resource records for one revision of a module branch. It returns
        /// ResourceCheckinInfo[], the same type as GetMergeInfo, so results from either call can be
        /// handled by the same code.
        /// </summary>
        public virtual ResourceCheckinInfo[] GetResourcesInfoForRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetResourcesInfoForRevision");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetResourcesInfoForRevision] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetResourcesInfoForRevision";
                info.ReturnType = typeof(ResourceCheckinInfo[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                // A null reply casts to null; an empty array, if the service sends one, comes
                // through unchanged.
                return ((ResourceCheckinInfo[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetResourcesInfoForRevision] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetResourcesInfoForRevision] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Round-trip check that carries a user context under the wire name userContext. It returns
        /// nothing, so a successful return only means that no exception came back; it still goes
        /// through the full logging and profiling frame.
        /// </summary>
        public virtual void Ping(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "Ping");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [Ping] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "Ping";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo userContextParameter = new WCFCallParameterInfo("userContext", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), userContext);
                parameters.Add(userContextParameter);
                info.ParameterInfos = parameters.ToArray();
                // Any transport or service failure surfaces as the exception rethrown below, which
                // is the only signal this method gives.
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [Ping] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [Ping] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Round-trip check with no arguments at all. The parameter list stays empty, so
        /// ParameterInfos is set to an empty array rather than left unset.
        /// </summary>
        public virtual void PingWithoutUserContext() {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "PingWithoutUserContext");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [PingWithoutUserContext] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "PingWithoutUserContext";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                // ToArray on an empty list yields a zero-length array, never null.
                info.ParameterInfos = parameters.ToArray();
                // As in Ping, reaching the next line without an exception is the whole result.
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [PingWithoutUserContext] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [PingWithoutUserContext] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Lists server names as string[], taking only the context. It shares its shape with
        /// GetModules apart from the operation name.
        /// </summary>
        public virtual string[] GetAllServerNames(TorveNor.ServiceLayer.Utilities.AbstractUserContext context) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetAllServerNames");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetAllServerNames] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetAllServerNames";
                info.ReturnType = typeof(string[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                info.ParameterInfos = parameters.ToArray();
                // A null reply passes through the cast unchanged.
                return ((string[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetAllServerNames] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetAllServerNames] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Starts a checkin keyed by a server name rather than a module and branch, with notes, and
        /// returns a string. Like StartCheckin, the client keeps nothing from it, so any later call
        /// that needs the returned value must receive it from the caller.
        /// </summary>
        public virtual string StartServerStateCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string serverName, string notes) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "StartServerStateCheckin");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [StartServerStateCheckin] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "StartServerStateCheckin";
                info.ReturnType = typeof(string);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo sessionInfoParameter = new WCFCallParameterInfo("sessionInfo", typeof(SessionClientInfo), sessionInfo);
                parameters.Add(sessionInfoParameter);
                // serverName takes the third slot that module-based calls use for moduleName.
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                WCFCallParameterInfo notesParameter = new WCFCallParameterInfo("notes", typeof(string), notes);
                parameters.Add(notesParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((string)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [StartServerStateCheckin] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [StartServerStateCheckin] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Sends an array of ModuleReference under the wire name reference, singular, together with
        /// a revisionId. The array is passed as one argument and is not checked for null or
        /// duplicates here.
        /// </summary>
        public virtual void UpdateModuleList(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, ModuleReference[] reference) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "UpdateModuleList");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [UpdateModuleList] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "UpdateModuleList";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                // The declared type is the array type ModuleReference[], matching the return type
                // of the GetModuleReferences calls.
                WCFCallParameterInfo referenceParameter = new WCFCallParameterInfo("reference", typeof(ModuleReference[]), reference);
                parameters.Add(referenceParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [UpdateModuleList] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [UpdateModuleList] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Reads the module references for one server as ModuleReference[], the same type that
        /// UpdateModuleList sends. This is the current-state variant; the two methods below add a
        /// revision or a date.
        /// </summary>
        public virtual ModuleReference[] GetModuleReferences(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModuleReferences");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModuleReferences] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetModuleReferences";
                info.ReturnType = typeof(ModuleReference[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                info.ParameterInfos = parameters.ToArray();
                // The cast and the ReturnType both name ModuleReference[].
                return ((ModuleReference[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModuleReferences] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModuleReferences] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Revision-pinned read of a server's module references. revisionId is sent third, after
        /// serverName.
        /// </summary>
        public virtual ModuleReference[] GetModuleReferencesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModuleReferencesAsOfRevision");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModuleReferencesAsOfRevision] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetModuleReferencesAsOfRevision";
                info.ReturnType = typeof(ModuleReference[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                // A null reply is returned as null, as with the other array results.
                return ((ModuleReference[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModuleReferencesAsOfRevision] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModuleReferencesAsOfRevision] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Date-pinned read of module references, using the wire name date. The DateTime is not
        /// converted before sending.
        /// </summary>
        public virtual ModuleReference[] GetModuleReferencesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, System.DateTime date) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetModuleReferencesAsOfDate");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetModuleReferencesAsOfDate] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetModuleReferencesAsOfDate";
                info.ReturnType = typeof(ModuleReference[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                // Boxed with System.DateTime as its declared type.
                WCFCallParameterInfo dateParameter = new WCFCallParameterInfo("date", typeof(System.DateTime), date);
                parameters.Add(dateParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((ModuleReference[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetModuleReferencesAsOfDate] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetModuleReferencesAsOfDate] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Counterpart of UpdateModuleList for RepositoryReference entries. It uses the same
        /// revisionId-then-array order and the same wire name reference for the array.
        /// </summary>
        public virtual void UpdateRepositoryReference(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, RepositoryReference[] reference) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "UpdateRepositoryReference");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [UpdateRepositoryReference] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "UpdateRepositoryReference";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                // The declared type is RepositoryReference[]; elements are sent without
                // inspection.
                WCFCallParameterInfo referenceParameter = new WCFCallParameterInfo("reference", typeof(RepositoryReference[]), reference);
                parameters.Add(referenceParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [UpdateRepositoryReference] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [UpdateRepositoryReference] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Reads the repository references for one server as RepositoryReference[], the type that
        /// UpdateRepositoryReference sends.
        /// </summary>
        public virtual RepositoryReference[] GetRepositoryReferences(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetRepositoryReferences");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetRepositoryReferences] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetRepositoryReferences";
                info.ReturnType = typeof(RepositoryReference[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                info.ParameterInfos = parameters.ToArray();
                // The cast matches the ReturnType set above; a mismatch would throw
                // InvalidCastException inside the try.
                return ((RepositoryReference[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetRepositoryReferences] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetRepositoryReferences] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Revision-pinned read of repository references, with the same argument order as
        /// GetModuleReferencesAsOfRevision.
        /// </summary>
        public virtual RepositoryReference[] GetRepositoryReferencesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetRepositoryReferencesAsOfRevision");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetRepositoryReferencesAsOfRevision] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetRepositoryReferencesAsOfRevision";
                info.ReturnType = typeof(RepositoryReference[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                // Same null pass-through as the other array results.
                return ((RepositoryReference[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetRepositoryReferencesAsOfRevision] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetRepositoryReferencesAsOfRevision] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Date-pinned read of repository references, using the wire name date, with the same
        /// argument order as its module-reference sibling.
        /// </summary>
        public virtual RepositoryReference[] GetRepositoryReferencesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, System.DateTime date) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetRepositoryReferencesAsOfDate");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetRepositoryReferencesAsOfDate] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetRepositoryReferencesAsOfDate";
                info.ReturnType = typeof(RepositoryReference[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                // Sent third, after serverName.
                WCFCallParameterInfo dateParameter = new WCFCallParameterInfo("date", typeof(System.DateTime), date);
                parameters.Add(dateParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((RepositoryReference[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetRepositoryReferencesAsOfDate] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetRepositoryReferencesAsOfDate] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Stores one ServerFileData for a server within a revision, tagged with a resource type
        /// string. The order is serverName, revisionId, file, resourceType. The two strings before
        /// file and the one after it can be mixed up at a call site without a compile error.
        /// </summary>
        public virtual void UpdateServerFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId, ServerFileData file, string resourceType) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "UpdateServerFile");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [UpdateServerFile] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "UpdateServerFile";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                // The declared type is ServerFileData, the same type GetServerFile returns.
                WCFCallParameterInfo fileParameter = new WCFCallParameterInfo("file", typeof(ServerFileData), file);
                parameters.Add(fileParameter);
                WCFCallParameterInfo resourceTypeParameter = new WCFCallParameterInfo("resourceType", typeof(string), resourceType);
                parameters.Add(resourceTypeParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [UpdateServerFile] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [UpdateServerFile] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Fetches one server file by server name and file name as ServerFileData.
        /// </summary>
        public virtual ServerFileData GetServerFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string fileName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetServerFile");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetServerFile] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetServerFile";
                info.ReturnType = typeof(ServerFileData);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                WCFCallParameterInfo fileNameParameter = new WCFCallParameterInfo("fileName", typeof(string), fileName);
                parameters.Add(fileNameParameter);
                info.ParameterInfos = parameters.ToArray();
                // A null reply casts to null, for example when there is no matching file, so the
                // result should be checked.
                return ((ServerFileData)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetServerFile] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetServerFile] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Lists file records for one server as ServerModuleInfoFile[].
        /// </summary>
        public virtual ServerModuleInfoFile[] GetServerFileList(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetServerFileList");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetServerFileList] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetServerFileList";
                info.ReturnType = typeof(ServerModuleInfoFile[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                info.ParameterInfos = parameters.ToArray();
                // An empty or null reply is passed on unchanged.
                return ((ServerModuleInfoFile[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetServerFileList] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetServerFileList] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Fetches the record for a single server file, by server name and file name, as one
        /// ServerModuleInfoFile rather than an array.
        /// </summary>
        public virtual ServerModuleInfoFile GetServerFileInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string fileName) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetServerFileInfo");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetServerFileInfo] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetServerFileInfo";
                // A single-object result type; it must match the cast below.
                info.ReturnType = typeof(ServerModuleInfoFile);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                WCFCallParameterInfo fileNameParameter = new WCFCallParameterInfo("fileName", typeof(string), fileName);
                parameters.Add(fileNameParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((ServerModuleInfoFile)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetServerFileInfo] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetServerFileInfo] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Same result type as GetServerFileList, with the list narrowed by a resourceType string
        /// sent third. The string is passed through without checking.
        /// </summary>
        public virtual ServerModuleInfoFile[] GetServerFileListByResourceType(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string resourceType) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "GetServerFileListByResourceType");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [GetServerFileListByResourceType] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "GetServerFileListByResourceType";
                info.ReturnType = typeof(ServerModuleInfoFile[]);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo serverNameParameter = new WCFCallParameterInfo("serverName", typeof(string), serverName);
                parameters.Add(serverNameParameter);
                // Uses the same resourceType wire name as UpdateServerFile.
                WCFCallParameterInfo resourceTypeParameter = new WCFCallParameterInfo("resourceType", typeof(string), resourceType);
                parameters.Add(resourceTypeParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((ServerModuleInfoFile[])(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [GetServerFileListByResourceType] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [GetServerFileListByResourceType] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Starts a checkout of a module branch at the given revision and returns a string from the
        /// service. The client stores nothing. If CommitCheckout or CancelCheckout later need that
        /// value as checkoutId, the caller must carry it between the calls.
        /// </summary>
        public virtual string StartCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string revisionId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "StartCheckout");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [StartCheckout] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "StartCheckout";
                // A string result. The cast on the return line gives null without error for a null
                // reply.
                info.ReturnType = typeof(string);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo sessionInfoParameter = new WCFCallParameterInfo("sessionInfo", typeof(SessionClientInfo), sessionInfo);
                parameters.Add(sessionInfoParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // revisionId is sent last, after branchName.
                WCFCallParameterInfo revisionIdParameter = new WCFCallParameterInfo("revisionId", typeof(string), revisionId);
                parameters.Add(revisionIdParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((string)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [StartCheckout] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [StartCheckout] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Date-based variant of StartCheckout, with a DateTime sent under the wire name date in
        /// place of the revision string. It also returns a string that the client does not keep.
        /// </summary>
        public virtual string StartCheckoutOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, System.DateTime date) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "StartCheckoutOfDate");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [StartCheckoutOfDate] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "StartCheckoutOfDate";
                info.ReturnType = typeof(string);
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo sessionInfoParameter = new WCFCallParameterInfo("sessionInfo", typeof(SessionClientInfo), sessionInfo);
                parameters.Add(sessionInfoParameter);
                WCFCallParameterInfo moduleNameParameter = new WCFCallParameterInfo("moduleName", typeof(string), moduleName);
                parameters.Add(moduleNameParameter);
                WCFCallParameterInfo branchNameParameter = new WCFCallParameterInfo("branchName", typeof(string), branchName);
                parameters.Add(branchNameParameter);
                // The DateTime is boxed and sent as given, without conversion.
                WCFCallParameterInfo dateParameter = new WCFCallParameterInfo("date", typeof(System.DateTime), date);
                parameters.Add(dateParameter);
                info.ParameterInfos = parameters.ToArray();
                return ((string)(WCFCallHelper.MakeWCFCall(info)));
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [StartCheckoutOfDate] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [StartCheckoutOfDate] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Completes a checkout identified only by checkoutId. No module, branch or session is
        /// sent, so the id string is the only identifying value in the call.
        /// </summary>
        public virtual void CommitCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string checkoutId) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "CommitCheckout");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [CommitCheckout] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "CommitCheckout";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                // This is the only call, besides CancelCheckout, that uses the wire name
                // checkoutId.
                WCFCallParameterInfo checkoutIdParameter = new WCFCallParameterInfo("checkoutId", typeof(string), checkoutId);
                parameters.Add(checkoutIdParameter);
                info.ParameterInfos = parameters.ToArray();
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [CommitCheckout] error calling");
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [CommitCheckout] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                ClientsProfiler.Done(pinpointParentId);
            }
        }

        /// <summary>
        /// Abandons a checkout identified by checkoutId and sends an errorMessage string with it.
        /// Both are passed through unchecked, so a null message goes out as null.
        /// </summary>
        public virtual void CancelCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string checkoutId, string errorMessage) {
            string pinpointParentId = ClientsProfiler.CreateApiCall("Decisions.DesignerRepository.IDesignerRepositoryService", "CancelCheckout");
            System.ServiceModel.Channels.Binding binding;
            if ((this.Binding == null)) {
                binding = TorveNor.ServiceClientFactory.Binding;
            }
            else {
                binding = this.Binding;
            }
            string url;
            if ((this.Url == null)) {
                url = (TorveNor.ServiceClientFactory.BaseUrl + "DesignerRepositoryService");
            }
            else {
                url = this.Url;
            }
            System.DateTime dtBefore = DateUtilities.Now();
            try {
                this.log.Debug("[CLIENT] [CancelCheckout] calling");
                ClientsProfiler.CallingApi(pinpointParentId);
                WCFCallInfo info = new WCFCallInfo();
                info.ServiceUrl = url;
                info.MethodName = "CancelCheckout";
                List<WCFCallParameterInfo> parameters = new List<WCFCallParameterInfo>();
                WCFCallParameterInfo contextParameter = new WCFCallParameterInfo("context", typeof(TorveNor.ServiceLayer.Utilities.AbstractUserContext), context);
                parameters.Add(contextParameter);
                WCFCallParameterInfo checkoutIdParameter = new WCFCallParameterInfo("checkoutId", typeof(string), checkoutId);
                parameters.Add(checkoutIdParameter);
                // Sent last, after checkoutId.
                WCFCallParameterInfo errorMessageParameter = new WCFCallParameterInfo("errorMessage", typeof(string), errorMessage);
                parameters.Add(errorMessageParameter);
                info.ParameterInfos = parameters.ToArray();
                // Void: the result is discarded, and a failure arrives only as the exception
                // rethrown below.
                WCFCallHelper.MakeWCFCall(info);
            }
            catch (System.Exception ex) {
                this.log.Error(ex, "[CLIENT] [CancelCheckout] error calling");
                // Same rethrow as every other method. A failure to cancel propagates to the caller
                // after it has been logged.
                throw;
            }
            finally {
                this.log.Debug(("[CLIENT] [CancelCheckout] [END] : " + (System.Math.Round((DateUtilities.Now() - dtBefore).TotalSeconds, 2) + "s")));
                // Even when cancelling fails, the profiler entry is closed here and the elapsed
                // time has already been logged on the line above.
                ClientsProfiler.Done(pinpointParentId);
            }
        }
    }
}
