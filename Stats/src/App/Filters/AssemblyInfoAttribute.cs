/*
 * Declares an attribute whose constructor accepts one string and ignores it, then applies it at
 * assembly level with a multi-line text.
 */
using System;
using App.Filters;

[assembly: AssemblyInfo(@"NMath.dll, v@(VERSION), @(BuildMbrStr) [.NET Framework 4.0]
Copyright © Example Vendor 2003-2013
http://www.vendor.example
All rights reserved.
")]

namespace App.Filters {
  class AssemblyInfoAttribute: Attribute {
    public AssemblyInfoAttribute(string str) {}
  }
}
