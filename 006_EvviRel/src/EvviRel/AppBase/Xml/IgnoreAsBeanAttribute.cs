/*
 * Marks a class so the bean scan in JavaBeanMapping skips it.
 */
namespace EvviRel.AppBase.Xml;
using System;

[AttributeUsage (AttributeTargets.Class)]
public class IgnoreAsBeanAttribute : System.Attribute {
}
