// Stand-in for NVelocity (not served): the names of the engine settings.
namespace NVelocity.Runtime
{
	public static class RuntimeConstants
	{
		public const string RUNTIME_LOG_LOGSYSTEM = "runtime.log.logsystem";
		public const string RUNTIME_LOG_LOGSYSTEM_CLASS = "runtime.log.logsystem.class";
		public const string FILE_RESOURCE_LOADER_PATH = "file.resource.loader.path";
		public const string FILE_RESOURCE_LOADER_CACHE = "file.resource.loader.cache";
		public const string INPUT_ENCODING = "input.encoding";
	}
}
