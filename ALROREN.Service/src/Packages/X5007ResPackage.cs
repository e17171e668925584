/*
 * Response package that only adds a public parameterless constructor to ResPackage.
 */
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Center.Comm;

namespace ALROREN.Service.Packages {
    public class X5007ResPackage : ResPackage  {
 
        public X5007ResPackage() {
            
        } // construct

    } // class: X5007ResPackage
} // namespace: ALROREN.Service.Packages
