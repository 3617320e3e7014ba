/*
 * Wraps one unmanaged export as a typed delegate. It is resolved once in the constructor, so a
 * missing library or export throws at construction rather than at the first call.
 */
using System;
using System.Diagnostics;

namespace Prinonex.TUSBBootloader
{
    class DllFunctionDelegate<T> where T : class 
    {
        private T mFunctionDelegate;

        public DllFunctionDelegate(string dllName, string functionName)
        {
            LoadFunction(dllName, functionName);
        }

        /// <summary>
        /// Returns the delegate bound at construction; callers invoke it directly, as in
        /// Call(args).
        /// </summary>
        public T Call
        {
            get
            {
                return mFunctionDelegate;
            }
        }

        private void LoadFunction(string dllPathAndName, string functionName)
        {
            Delegate dynamicDelegate = DllFunctionLoader.LoadFunction<T>(dllPathAndName, functionName);

            // The as-cast yields null, not an exception, when the delegate is not of type T.
            mFunctionDelegate = dynamicDelegate as T;

            if (mFunctionDelegate == null)
            {
                Trace.TraceError("Cannot convert {0} to {1}", dynamicDelegate.GetType(), mFunctionDelegate.GetType());
                throw new InvalidCastException(String.Format("Cannot convert {0} to {1}.", dynamicDelegate.GetType(), mFunctionDelegate.GetType()));
            }
        }
    }
}
