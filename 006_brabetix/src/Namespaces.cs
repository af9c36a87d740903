// Namespaces the files name only in using lines; no type of theirs is used.
namespace EvdeFen.DynamicsCRM { }
namespace MelmeTro { }
namespace DynamicsCRMWebServices { }
namespace CSoap { }
namespace CSOAP { }
namespace CSJSON { }
namespace cdata.util { }
namespace cdata.db { }
namespace System.Xml.CData { }
namespace rjvkx400 { }
namespace System.Data.CData.JSON { }
namespace System.Data.CData.DynamicsCRM.Core { }
