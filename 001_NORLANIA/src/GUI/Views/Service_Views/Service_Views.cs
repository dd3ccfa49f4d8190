// The service views go into these namespaces, which the stores already import.
namespace NORLANIA.GUI.Views.Service_Views { }
namespace NORLANIA.GUI.Views.Service_Views.AddDevice_Views { }
namespace NORLANIA.GUI.Views.Service_Views.BackupRestore_Views { }
namespace NORLANIA.GUI.Views.Service_Views.ComponentChangeLedger_Views { }
namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views { }
namespace NORLANIA.GUI.Views.Service_Views.Intro_Views { }
namespace NORLANIA.GUI.Views.Service_Views.LatestDeviceInfo_Views { }
namespace NORLANIA.GUI.Views.Service_Views.ProofOfInspection_Views { }
namespace NORLANIA.GUI.Views.Service_Views.SelectFirmware_Views { }
namespace NORLANIA.GUI.Views.Service_Views.ServerSettings_Views { }
namespace NORLANIA.GUI.Views.Service_Views.SpecialFunctions_Views { }
namespace NORLANIA.GUI.Views.Service_Views.Test_Init_Views { }
namespace NORLANIA.GUI.Views.Service_Views.UpdateNotification_Views { }
