// Namespaces that files of the app import but take nothing from; each is declared here so that
// its using directive resolves.
namespace ResPackageInfo { }
namespace VersionInfo { }
namespace ResourceManagement { }
namespace activationInfo { }
namespace ActivationInfoModule { }
namespace SecureInfoModule { }
namespace UnityJSON { }
namespace WebServices { }
namespace WebCommModule { }
namespace WebExchangeDataModule { }
namespace StartScene.Menger { }
namespace AliveWithAR { }
