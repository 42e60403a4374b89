// Stand-in for the platform's organisation services: the users of App_Data/User.xml.
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Entities
{
    public class User
    {
        public long UserId { get; set; }
        public string UserName { get; set; }
        public string DeptName { get; set; }
        public byte[] UserImage { get; set; }
    }
}

namespace VALRELIO.Org.Services
{
    public interface IUserService
    {
        User GetUserImage(long userId);
    }

    public class UserService : BizService<User>, IUserService
    {
        public User GetUserImage(long userId)
        {
            return GetEntityList(new Criteria().SetFilter(Filter.Equal("UserId", userId))).FirstOrDefault();
        }
    }
}
