/*
 * ResPackage subclass with only a parameterless constructor.
 */
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Center.Comm;

namespace ALROREN.Service.Packages {
    public class X5008ResPackage : ResPackage {
        public X5008ResPackage() {
        }
    }
}
