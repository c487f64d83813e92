//================================================================================
// using でのみ参照される名前空間（型はここでは定義しない）
//================================================================================
namespace Network {}
namespace App.Utility {}
namespace Master {}
namespace Model {}
namespace SaveDataDefine {}
namespace Serializer {}
namespace Room {}
namespace Puzzle {}
namespace P31RestKit {}
