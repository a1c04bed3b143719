using System.Runtime.CompilerServices;

// The platform's own test suite (013_JaltaTec) reads members the platform keeps internal.
[assembly: InternalsVisibleTo("JaltaTec")]
