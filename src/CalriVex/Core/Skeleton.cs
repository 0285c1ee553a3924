// TEMPORARY declaration skeleton: replaced by the real core classes.
namespace CalriVex {
public class Singleton<T> {} public class UIDataManager {}
public class Game {} public class CloverUtils {} public class StringUtil {} public class StringFile {} public class ResourcesManager {} public class UIFactory {} public class DebugUtil {} public class AudioContorller {} public class MusicController {} public class EffectManager {} public class RgnManager {} public class SceneManager {} public class PatcherConfig {} public class UnionStr {} public class ShortInfoType {} public class DevicePlatform {} public class PlatformChannelId {} public class eGameState {}
}
