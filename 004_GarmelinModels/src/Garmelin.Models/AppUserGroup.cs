/*
 * A named group of users, held as AppUserInfo summaries.
 */
using System.Collections.Generic;

namespace Garmelin.Models
{
    public class AppUserGroup : BaseEntity
    {
        public string Name { get; set; }
        public List<AppUserInfo> AppUsers { get; set; }
    }
}
