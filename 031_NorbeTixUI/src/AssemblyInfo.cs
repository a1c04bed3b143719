using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Decisions.SL.UI")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Made by Example Labs, Inc.")]
[assembly: AssemblyProduct("Decisions")]
[assembly: AssemblyCopyright("2016")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM.
[assembly: Guid("00000000-0000-0000-0000-000000000000")]

[assembly: AssemblyVersion("1.0.0.0")]

// The library's WPF part (NorbeTix.UI) is built apart from its WPF-free part, which TorveNor compiles
[assembly: InternalsVisibleTo("NorbeTix.UI")]
