/*
 * Bundle transform that, for each file in the response, opens its mapped physical file and then
 * appends a fixed version query string to that file's included virtual path.
 */
using System.IO;
using System.Web.Hosting;
using System.Web.Optimization;

namespace ZalvoVia.MVC.Host {
    public class FileBundleTransformVersioning : IBundleTransform {
        public void Process( BundleContext context, BundleResponse response ) {
            foreach( BundleFile file in response.Files ) {
                using(FileStream fs = File.OpenRead( HostingEnvironment.MapPath( file.IncludedVirtualPath ) )){
                    file.IncludedVirtualPath += "?DEC-VER=" + "5.20.1.61570";
                }

            }
        }

    }
}
