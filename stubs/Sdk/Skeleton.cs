// TEMPORARY declaration skeleton: replaced by the real SDK stand-in files.
namespace Facebook { public class FB {} public class FBResult {} }
public class TDGAAccount {} public class TalkingDataGA {} public class TDGAItem {} public class TDGAMission {} public class TDGAVirtualCurrency {}
public class UniWebView : UnityEngine.MonoBehaviour {}
