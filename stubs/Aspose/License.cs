// Stand-in for the licence classes of the Aspose libraries (a paid product that is not used
// here). Every licence is refused, so a caller that needs one stops where it asks for it.
using System;

namespace Aspose
{
    public abstract class RefusedLicense
    {
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("The licence " + licenseName + " is refused.");
        }
    }
}

namespace Aspose.Words { public class License : RefusedLicense { } }
namespace Aspose.Cells { public class License : RefusedLicense { } }
namespace Aspose.Slides { public class License : RefusedLicense { } }
namespace Aspose.Diagram { public class License : RefusedLicense { } }
namespace Aspose.Imaging { public class License : RefusedLicense { } }
namespace Aspose.Pdf { public class License : RefusedLicense { } }
