// Namespaces that using lines of the command, task and setup files name, though no type of
// them is used; declared here so that those lines resolve.
namespace TaldaLia.Communication { }
namespace TaldaLia.Communication.Interface { }
namespace TaldaLia.Communication.CIP { }
namespace TaldaLia.Protocol.CIP { }
namespace TaldaLia.DevProxy.Dongle { }
namespace TaldaLia.Properties { }
