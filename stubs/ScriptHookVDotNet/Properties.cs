// Stand-in assembly attributes: the library replacement, the host and the tests read the stand-in's state.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("BillsyLiamGTA.Common.SHVDN")]
[assembly: InternalsVisibleTo("GameHost")]
[assembly: InternalsVisibleTo("DorbeRex.Tests")]
