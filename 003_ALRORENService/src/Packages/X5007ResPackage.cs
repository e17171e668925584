using TordeNia.CardSystem.Server.Packages;
using CA.Center.Comm;

namespace ALROREN.Service.Packages {
    public class X5007ResPackage : ResPackage  {
 
        public X5007ResPackage() {
            
        } // construct

    } // class: X5007ResPackage
} // namespace: CA.Service.Packages
