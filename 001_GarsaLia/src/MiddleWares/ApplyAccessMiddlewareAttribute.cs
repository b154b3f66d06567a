/*
 * Marker placed on controller classes whose requests AccessMiddleware checks against permitted
 * paths.
 */
namespace GarsaLia.MiddleWares
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplyAccessMiddlewareAttribute: Attribute { }
}
