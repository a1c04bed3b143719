/*
 * Holds one shared IHttpContextAccessor, set through Configure; Current returns its HttpContext,
 * or null before Configure has run.
 */
using Microsoft.AspNetCore.Http;

namespace TorveNor.ServiceLayer.Utilities {

    public static class DecisionsApplicationContext {

        private static IHttpContextAccessor _httpContextAccessor;
        public static void Configure(IHttpContextAccessor httpContextAccessor) {
            _httpContextAccessor = httpContextAccessor;
        }

        public static HttpContext Current => _httpContextAccessor?.HttpContext;
    }
}
