/*
 * COM dual interface that creates a bookmark as an XML string and later navigates to one that is
 * passed back in.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.UI.Common
{
    [ComVisible(true)]
    [Guid("78A8EE3A-D418-4c29-B105-46F0B2F7F429")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCBookmark
    {
        void NavigateTo(String xmlBookmark);

        void CreateBookmark(out String xmlBookmark);
    }
}
