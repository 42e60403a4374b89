// Stand-in for the platform's common services: the module tree (the catalogue that pages are filed under).
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.Common.Entities;

namespace VALRELIO.Services.Common.Entities
{
    public class ModuleTree
    {
        public long ID { get; set; }
        public string FullCode { get; set; }
        public string FullName { get; set; }
    }
}

namespace VALRELIO.Services.Common.Services
{
    public interface IModuleTreeService : IBizService<ModuleTree>
    {
    }

    public class ModuleTreeService : BizService<ModuleTree>, IModuleTreeService
    {
    }
}
