// TEMPORARY declaration skeleton: replaced by the real pages.
namespace CalriVex { public class ChatPage {} public class VIPPage {} public class FormatPage {} public class GoodsSelectPage {} public class GateRewardPage {} public class AttrDescInfoPage {} public class FriendCommanderPage {} public class ShortInfoPage {} public class Whosyourfather {} public class GameTable4Page {} }
