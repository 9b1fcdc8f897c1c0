using System.Linq;
using FenleRex.Web.Models;

namespace FenleRex.Context
{
    public partial class CrmDomainContext
    {
        /// <summary>
        /// Returns a deferred query of at most one row per matching key; nothing runs until the
        /// caller enumerates it. Rows with deleted set are never returned, so a soft-deleted parent
        /// yields an empty result rather than an error.
        /// </summary>
        public IQueryable<ParentInfo> GetParentName(string parentType, string id)
        {
            // Matching is exact and case-sensitive on the kind string, so "account" or "Bug" falls
            // through to the default branch.
            switch (parentType)
            {
                case "Account":
                    return from a in ObjectContext.accounts
                           where a.deleted == false && a.id == id
                           select new ParentInfo()
                           {
                               Id = a.id,
                               ParentName = a.name
                           };

                // The kind here is "Bug Tracker" with a space, not "Bug"; callers must pass this
                // exact text.
                case "Bug Tracker":
                    return from b in ObjectContext.bugs
                           where b.deleted == false && b.id == id
                           select new ParentInfo()
                           {
                               Id = b.id,
                               ParentName = b.name
                           };

                case "Call":
                    return from c in ObjectContext.calls
                           where c.deleted == false && c.id == id
                           select new ParentInfo()
                           {
                               Id = c.id,
                               ParentName = c.name
                           };

                case "Case":
                    return from c in ObjectContext.cases
                           where c.deleted == false && c.id == id
                           select new ParentInfo()
                           {
                               Id = c.id,
                               ParentName = c.name
                           };

                case "Contact":
                    return from c in ObjectContext.contacts
                           where c.deleted == false && c.id == id
                           select new ParentInfo()
                           {
                               // Person-like records join first and last name with one space,
                               // treat a null part as empty, then trim. A missing first name gives
                               // "Smith" rather than " Smith", and both missing gives an empty
                               // name.
                               Id = c.id,
                               ParentName = ((c.first_name ?? "") + " " + (c.last_name ?? "")).Trim()
                           };

                case "Lead":
                    return from l in ObjectContext.leads
                           where l.deleted == false && l.id == id
                           select new ParentInfo()
                           {
                               Id = l.id,
                               ParentName = ((l.first_name ?? "") + " " + (l.last_name ?? "")).Trim()
                           };

                case "Meeting":
                    return from m in ObjectContext.meetings
                           where m.deleted == false && m.id == id
                           select new ParentInfo()
                           {
                               Id = m.id,
                               ParentName = m.name
                           };

                case "Opportunity":
                    return from o in ObjectContext.opportunities
                           where o.deleted == false && o.id == id
                           select new ParentInfo()
                           {
                               Id = o.id,
                               ParentName = o.name
                           };

                case "Task":
                    return from t in ObjectContext.tasks
                           where t.deleted == false && t.id == id
                           select new ParentInfo()
                           {
                               Id = t.id,
                               ParentName = t.name
                           };

                case "User":
                    return from u in ObjectContext.users
                           where u.deleted == false && u.id == id
                           select new ParentInfo()
                           {
                               Id = u.id,
                               ParentName = ((u.first_name ?? "") + " " + (u.last_name ?? "")).Trim()
                           };

                // Any unknown or null kind is looked up as an account, so a key from another table
                // usually returns no row instead of failing.
                default:
                    return from a in ObjectContext.accounts
                           where a.deleted == false && a.id == id
                           select new ParentInfo()
                           {
                               Id = a.id,
                               ParentName = a.name
                           };
            }
        }
    }
}
