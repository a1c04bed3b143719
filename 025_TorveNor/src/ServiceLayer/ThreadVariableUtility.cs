/*
 * Keeps named values per thread. Each ThreadVariable<T> stores its value in the current thread's
 * ThreadStatic array in ThreadVariableUtility, under a key of its name plus T's full name, and
 * registers itself in the shared AllHolders list. Disposing any ThreadVariable clears that
 * thread's whole array, not just its own entry, and disposes each stored value that is an
 * IThreadDisposable. ScopedVariableContext keeps a separate per-thread stack of name-to-value
 * dictionaries: constructing one pushes it, GetContext returns the top one and Dispose pops the
 * top.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer
{
    public class ThreadVariableUtility
    {
        /// <summary>
        /// ThreadStatic gives every thread its own array, which starts null on each thread.
        /// </summary>
        [ThreadStatic]
        internal static KeyValueData<object>[] ThreadVariableValues;
        /// <summary>
        /// Shared by all threads; each ThreadVariable constructor appends to it, and nothing here
        /// removes entries.
        /// </summary>
        public static List<IThreadDisposable> AllHolders = new List<IThreadDisposable>();
    }
    
    public class ThreadVariable<T> : IThreadDisposable
    {
        private static List<string> alreadyCreated = new List<string>();

        private readonly string _name;

        public ThreadVariable(string name)
        {
            _name = name;
            // The key is the name followed by T's full name, so "Count" with int gives
            // "CountSystem.Int32". Creating a second variable with the same key throws, so each
            // name and type pair can be constructed only once.
            if (alreadyCreated.Contains(_name + typeof(T).FullName)) throw new Exception("A thread variable named " + _name + " already exists for type " + typeof(T).Name);
            alreadyCreated.Add(_name + typeof(T).FullName);
            ThreadVariableUtility.AllHolders.Add(this);
        }
        
        /// <summary>
        /// Lookup is by name and type, so variables of different T with the same name use separate
        /// slots.
        /// </summary>
        public T Value
        {
            get
            {
                // A thread that has never set a variable, or whose variables were cleared by
                // Dispose, reads default(T).
                if (ThreadVariableUtility.ThreadVariableValues == null) return default(T);
                foreach (KeyValueData<object> variableValue in ThreadVariableUtility.ThreadVariableValues)
                {
                    if (variableValue.Name == _name + typeof(T).FullName)
                    {
                        return (T)variableValue.Value;
                    }
                }
                return default(T);
            }
            set
            {
                if (ThreadVariableUtility.ThreadVariableValues == null)
                {
                    // The first value set on this thread starts a one-element array.
                    ThreadVariableUtility.ThreadVariableValues = new KeyValueData<object>[] {new KeyValueData<object>(_name + typeof(T).FullName, value) };
                }
                else
                {
                    foreach (KeyValueData<object> variableValue in ThreadVariableUtility.ThreadVariableValues)
                    {
                        if (variableValue.Name == _name + typeof(T).FullName)
                        {
                            // KeyValueData is a class, so updating the found entry changes it
                            // inside the array without rebuilding the array.
                            variableValue.Value = value;
                            return;
                        }

                    }
                    // A new key copies the array with the entry appended, so adding costs time in
                    // proportion to the entries already held.
                    ThreadVariableUtility.ThreadVariableValues = ThreadVariableUtility.ThreadVariableValues.Concat(new KeyValueData<object>[] { new KeyValueData<object>(_name + typeof(T).FullName, value) }).ToArray();
                }
            }
        }
        public void Dispose()
        {
            KeyValueData<object>[] threadVariableValues = ThreadVariableUtility.ThreadVariableValues;
            // The array is detached before values are disposed, so a value whose Dispose reads
            // thread variables sees none, and any values it sets start a fresh array that
            // survives.
            ThreadVariableUtility.ThreadVariableValues = null;
            if (threadVariableValues != null)
            {
                foreach (KeyValueData<object> variableValue in threadVariableValues.ToArray())
                {
                    if (variableValue.Value is IThreadDisposable)
                    {
                        try
                        {
                            (variableValue.Value as IThreadDisposable).Dispose();
                        }
                        catch (Exception e)
                        {
                            // A failing Dispose is logged and the loop continues with the
                            // remaining values.
                            new Log("Thread Variable").Error(e);
                        }
                    }
                }
            }
        }

        public override string ToString()
        {
            // Reports the number of entries on the current thread, counting all variables rather
            // than only this one.
            return "Thread Variables " + (ThreadVariableUtility.ThreadVariableValues == null?"null": ThreadVariableUtility.ThreadVariableValues.Length.ToString());
        }
    }
    
    class KeyValueData<T>
    {
        string name;
        T value;
        public KeyValueData()
        {

        }
        public KeyValueData(string name, T value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }



        public T Value
        {
            get
            {
                return value;
            }

            set
            {
                this.value = value;
            }
        }
    }

    /*
     * This class is my hacky way of kind of creating a Scoped Variable with a local variable.
     * It shouldn't be possible to run into errors where things weren't cleaned up at the end of the scope, but something else would be affected
    */
    public class ScopedVariableContext : IDisposable
    {
        [ThreadStatic]
        internal static Stack<ScopedVariableContext> variableContext;

        public ScopedVariableContext()
        {
            if(variableContext == null)
            {
                variableContext = new Stack<ScopedVariableContext>();
            }
            variableContext.Push(this);
        }

        public static ScopedVariableContext GetContext()
        {
            if (variableContext == null || variableContext.Count == 0)
                return null;
            return variableContext.Peek();
        }

        private Dictionary<string, object> values = new Dictionary<string, object>();
        /// <summary>
        /// Returns null both for a null name and for a name never set, so a stored null cannot be
        /// told apart from a missing one.
        /// </summary>
        public object GetValue(string name)
        {
            if (name == null)
                return null;
            object ret = null;
            this.values.TryGetValue(name, out ret);
            return ret;
        }

        public void SetValue(string name, object o)
        {
            this.values[name] = o;
        }

        /// <summary>
        /// Pops whatever context is on top, not necessarily this one, so contexts have to be
        /// disposed in reverse order of creation, as nested using blocks do.
        /// </summary>
        public void Dispose()
        {
            if (variableContext != null && variableContext.Count != 0) 
                variableContext.Pop();
        }

        internal static void ClearContext()
        {
            ScopedVariableContext currentContext = GetContext();
            if (currentContext != null)
            {
                // Clears only the top context's values; the context itself stays on the stack.
                currentContext.values.Clear();
            }
        }
    }
}
