// Stand-in for the maker's activation library, which cannot be had here. It stands in for a
// licence server too, and so always refuses: nothing makes it accept a token.
using System;

namespace Sanako.SimpleActivationTool
{
    public class SimpleActivationTool
    {
        public void ActivateToken(string token)
        {
            throw new InvalidOperationException("The licence server refused to activate token " + token);
        }

        public bool CancelToken(string token)
        {
            return false;
        }

        public void GetInstallations()
        {
            throw new InvalidOperationException("The licence server refused to list the installations");
        }

        public void RestoreLicenses()
        {
            throw new InvalidOperationException("The licence server refused to restore the licenses");
        }
    }
}
