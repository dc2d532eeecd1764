/*
 * Holds a MethodInfo and target instance and builds a delegate from them. The first delegate
 * created is cached and returned on every later call, whatever type is requested, and Set does not
 * clear that cache.
 */
using System;
using System.Reflection;

namespace EvviRel.AppBase.HtmlBinding
{
	public class DelegateHelper
    {
		public MethodInfo MethodInfo
		{
			get; private set;
		}
		public object Target
		{
			get; private set;
		}

		public DelegateHelper(MethodInfo mi, object target)
		{
			Set(mi, target);
		}

		public void Set(MethodInfo mi, object target)
		{
			MethodInfo = mi;
			Target = target;
		}

		/// <summary>
		/// 为动态方法（MethodInfo），创建T类型的委托。
		/// </summary>
		/// <param name="delegateType">委托类型</param>
		/// <returns></returns>
		private Delegate del;
		public Delegate CreateDelegate(Type delegateType)
		{
			if (del == null)
			{
				del = MethodInfo.CreateDelegate(delegateType, Target);
			}

			return del;
		}
	}
}
