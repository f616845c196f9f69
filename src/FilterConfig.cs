/*
 * Adds HandleErrorAttribute as a global MVC filter for unhandled action exceptions.
 */
using System.Web.Mvc;

namespace AlsaTia
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
