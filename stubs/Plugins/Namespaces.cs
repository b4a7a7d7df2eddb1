// Namespaces of outside packages that the game imports and never uses; compiled with the game, not with Plugins.csproj.
namespace Spine { }
namespace Smooth.Slinq { }
namespace Google2u { }
namespace TUIOsharp { }
namespace TUIOsharp.Entities { }
namespace SmartLocalization { }
namespace P31RestKit { }
namespace DarkTonic.MasterAudio { }
namespace Bowhead.Library.Context { }
namespace Bowhead.Library.Context.Unity { }
namespace Ot { }
namespace Gist { }
namespace Com.TaltevanGames.XLSchema { }
namespace CodeStage.AntiCheat.Storage { }
