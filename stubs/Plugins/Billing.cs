// Stands in for the billing plug-ins (Google/Amazon in-app purchase) and the namespaces the scripts import unused; nothing here answers "paid".
public class GoogleProductTemplate { }

namespace com.amazon.device.iap.cpt.json { internal class Unused { } }
namespace AmazonInAppPurchasingSample { internal class Unused { } }
namespace com.norvatixgames.sollavio { internal class Unused { } }
namespace SolbeTia { internal class Unused { } }
namespace Facebook.MiniJSON { internal class Unused { } }
