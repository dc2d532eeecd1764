/*
 * Calls Load once, when the class is first used.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using static System.Environment;

namespace WelveVik
{
    public partial class WebViewStaticCacheWin
    {
        static WebViewStaticCacheWin()
        {
            // If Load throws, every later use of this type fails with TypeInitializationException.
            Load();
        }
    }
}
