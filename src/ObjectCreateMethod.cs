/*
 * Builds a fast factory delegate that calls one constructor, used to create mapping instances
 * without reflection on every row.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace RaldaNo
{
	public class ObjectCreateMethod
	{
		private delegate object MethodInvoker();
		private MethodInvoker methodHandler = null;

		public ObjectCreateMethod(Type type)
		{
			// Uses the public parameterless constructor. If the type has none, GetConstructor
			// returns null and CreateMethod fails.
			CreateMethod(type.GetConstructor(Type.EmptyTypes));
		}

		public ObjectCreateMethod(ConstructorInfo target)
		{
			CreateMethod(target); 
		}

		void CreateMethod(ConstructorInfo target)
		{
			// Owning the dynamic method by the declaring type lets the emitted code reach that
			// type's members.
			DynamicMethod dynamic = new DynamicMethod(string.Empty,
					typeof(object), new Type[0], target.DeclaringType);
			ILGenerator il = dynamic.GetILGenerator();
            il.DeclareLocal(target.DeclaringType);
            il.Emit(OpCodes.Newobj, target);
            il.Emit(OpCodes.Stloc_0);
            il.Emit(OpCodes.Ldloc_0);
			il.Emit(OpCodes.Ret);
			methodHandler = (MethodInvoker)dynamic.CreateDelegate(typeof(MethodInvoker));
		}

        public object CreateInstance()
        {
			return methodHandler(); 
        }
	}

}
