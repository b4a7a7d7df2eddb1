// The game's own namespaces that scripts import and no file fills; declared empty so the imports resolve.
namespace JalroRio.Table { }
namespace JalroRio.Components { }
namespace GameSceneData { }
namespace GameDataEnum { }
namespace MapDataDefine { }
namespace AppDefine { }
namespace Protocols { }
namespace Monster { }
namespace UI_WorldMap { }
namespace TestClient { }
namespace SceneChangeData { }
namespace Network { }
namespace NETWORK { }
namespace CalvaLix { }
namespace AdminDataTable { }
namespace ClanXLSchema { }
