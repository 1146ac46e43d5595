using System;

namespace JobParser
{
    internal class DelegateFieldBinder
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal void BindDelegateFields(int typeToken)
        {
            // 0x02000000 is the TypeDef table tag, so typeToken is a row number.
            Type delegateType = ManifestModule.ResolveType(0x02000000 + typeToken);
            foreach (var field in delegateType.GetFields())
            {
                // A field token (tag 0x04) plus 0x06000000 yields tag 0x0A, a MemberRef with the
                // same row. The fields must be static for SetValue(null).
                var method = (System.Reflection.MethodInfo)ManifestModule.ResolveMethod(field.MetadataToken + 0x06000000);
                field.SetValue(null, (MulticastDelegate)Delegate.CreateDelegate(delegateType, method));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static DelegateFieldBinder()
        {
            ManifestModule = typeof(DelegateFieldBinder).Assembly.ManifestModule;
        }

        internal static System.Reflection.Module ManifestModule;
        internal delegate void ObjectCallback(object o);
    }
}
