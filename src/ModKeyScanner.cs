/*
 * Reads a compiled mod library with Mono.Cecil, without running it, and collects the string keys
 * it uses with Photon hashtables or object-to-object dictionaries. The first pass looks in every
 * method body for setter or lookup calls on such tables. It takes the key from the string literal
 * or string parameter loaded within the few instructions before the call. When the key is a
 * parameter, the method is recorded as a forwarder along with that parameter's position. The
 * second pass finds calls to those forwarders and collects the literal passed in that position,
 * and the keys are then de-duplicated and sorted.
 */
using System;
using System.Collections.Generic;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace BadScoutWatcher
{
    /// <summary>
    /// Reads the string keys a mod library uses with Photon property tables.
    /// </summary>
    internal static class ModKeyScanner
    {
        /// <summary>
        /// Only this many instructions before a table call are searched, so a key loaded earlier
        /// than that is not found.
        /// </summary>
        private const int Window = 8;

        internal static List<string> ReadPropertyKeys(string dllPath)
        {
            HashSet<string> keys = new HashSet<string>(StringComparer.Ordinal);
            // InMemory loads the whole file first, so the library file is not kept open. A missing
            // or unreadable file throws here, before the try, and the exception reaches the
            // caller.
            ModuleDefinition module = ModuleDefinition.ReadModule(dllPath, new ReaderParameters { InMemory = true, ReadSymbols = false });
            try
            {
                List<MethodDefinition> methods = new List<MethodDefinition>();
                // GetTypes includes nested types; abstract and extern methods have no body and are
                // skipped.
                foreach (TypeDefinition type in module.GetTypes())
                {
                    foreach (MethodDefinition method in type.Methods)
                    {
                        if (method.HasBody) methods.Add(method);
                    }
                }

                // Methods that pass one of their own string parameters on as a key, by the parameter's position.
                Dictionary<string, int> forwarders = new Dictionary<string, int>(StringComparer.Ordinal);
                foreach (MethodDefinition method in methods)
                {
                    IList<Instruction> code = method.Body.Instructions;
                    for (int i = 0; i < code.Count; i++)
                    {
                        if (!IsCall(code[i])) continue;
                        MethodReference call = code[i].Operand as MethodReference;
                        if (call == null || !IsPhotonTable(call)) continue;

                        // set_Item is the indexer setter and Add also stores a value; both take
                        // the value after the key, unlike the lookup calls.
                        bool isSet = SetNames.Contains(call.Name);
                        if (!isSet && !LookupNames.Contains(call.Name)) continue;

                        List<int> candidates = new List<int>();
                        // For table["hp"] = "x" the code is ldstr "hp", ldstr "x", then the call,
                        // so the candidates sit at i-2 and i-1 and the setter rule below picks
                        // "hp".
                        for (int j = Math.Max(0, i - Window); j < i; j++)
                        {
                            if (code[j].OpCode == OpCodes.Ldstr || StringParameterPosition(method, code[j]) >= 0) candidates.Add(j);
                        }
                        if (candidates.Count == 0) continue;

                        // When the value stored is not a string, such as an int, the last
                        // candidate is not at i-1 and is taken as the key.
                        int keyAt = candidates[candidates.Count - 1];
                        // For a setter the string right before the call is the value, so the key is the one before it.
                        if (isSet && candidates.Count >= 2 && candidates[candidates.Count - 1] == i - 1) keyAt = candidates[candidates.Count - 2];

                        if (code[keyAt].OpCode == OpCodes.Ldstr)
                        {
                            string key = code[keyAt].Operand as string;
                            if (key != null && IsGoodKey(key)) keys.Add(key);
                        }
                        else
                        {
                            int position = StringParameterPosition(method, code[keyAt]);
                            // Keyed by FullName, so overloads stay apart; only the first position
                            // found for a method is kept.
                            if (position >= 0 && !forwarders.ContainsKey(method.FullName)) forwarders[method.FullName] = position;
                        }
                    }
                }

                if (forwarders.Count > 0)
                {
                    foreach (MethodDefinition method in methods)
                    {
                        IList<Instruction> code = method.Body.Instructions;
                        for (int i = 0; i < code.Count; i++)
                        {
                            // Newobj is included, so a constructor that forwards one of its
                            // parameters as a key is followed too.
                            if (!IsCall(code[i]) && code[i].OpCode != OpCodes.Newobj) continue;
                            MethodReference call = code[i].Operand as MethodReference;
                            if (call == null) continue;

                            int position;
                            if (!forwarders.TryGetValue(call.FullName, out position)) continue;

                            List<string> arguments = new List<string>();
                            // Walks back at most 12 instructions and stops at any call, branch,
                            // return or throw, so strings from an earlier statement are not taken
                            // as arguments.
                            for (int j = i - 1; j >= 0 && i - j <= 12; j--)
                            {
                                FlowControl flow = code[j].OpCode.FlowControl;
                                if (flow == FlowControl.Call || flow == FlowControl.Branch || flow == FlowControl.Cond_Branch
                                    || flow == FlowControl.Return || flow == FlowControl.Throw)
                                {
                                    break;
                                }

                                if (code[j].OpCode == OpCodes.Ldstr)
                                {
                                    string text = code[j].Operand as string;
                                    // Inserting at the front keeps the literals in argument order:
                                    // ldstr "a", ldstr "b", call gives ["a","b"], and position 1
                                    // picks "b".
                                    if (text != null) arguments.Insert(0, text);
                                }
                            }
                            if (position < arguments.Count && IsGoodKey(arguments[position])) keys.Add(arguments[position]);
                        }
                    }
                }
            }
            finally
            {
                // The module is disposed even when scanning throws.
                module.Dispose();
            }

            // Ordinal sorting gives the same order for the same set of keys, whatever order the
            // HashSet held them in.
            List<string> result = new List<string>(keys);
            result.Sort(StringComparer.Ordinal);
            return result;
        }

        private static bool IsCall(Instruction instruction)
        {
            return instruction.OpCode == OpCodes.Call || instruction.OpCode == OpCodes.Callvirt;
        }

        private static bool IsPhotonTable(MethodReference call)
        {
            TypeReference type = call.DeclaringType;
            if (type == null) return false;
            // Photon's Hashtable is matched by its name and by a namespace starting with
            // ExitGames.
            if (type.Name == "Hashtable" && (type.Namespace ?? string.Empty).StartsWith("ExitGames", StringComparison.Ordinal)) return true;

            GenericInstanceType generic = type as GenericInstanceType;
            // Otherwise only Dictionary<object, object> counts as a property table, which is how
            // it appears in the IL.
            return generic != null
                && generic.ElementType.Name == "Dictionary`2"
                && generic.GenericArguments.Count == 2
                && generic.GenericArguments[0].FullName == "System.Object"
                && generic.GenericArguments[1].FullName == "System.Object";
        }

        private static int StringParameterPosition(MethodDefinition method, Instruction instruction)
        {
            OpCode op = instruction.OpCode;
            int slot;
            // Argument slots count this in instance methods, so ldarg.1 there loads parameter 0.
            // Cecil's parameter index leaves this out, so it is shifted into slot numbering here
            // and shifted back below.
            if (op == OpCodes.Ldarg_0) slot = 0;
            else if (op == OpCodes.Ldarg_1) slot = 1;
            else if (op == OpCodes.Ldarg_2) slot = 2;
            else if (op == OpCodes.Ldarg_3) slot = 3;
            else if ((op == OpCodes.Ldarg || op == OpCodes.Ldarg_S) && instruction.Operand is ParameterDefinition parameter)
                slot = parameter.Index + (method.HasThis ? 1 : 0);
            else
                return -1;

            int index = slot - (method.HasThis ? 1 : 0);
            // In an instance method ldarg.0 gives index -1, since this is not a parameter, and is
            // rejected.
            if (index < 0 || index >= method.Parameters.Count) return -1;
            return method.Parameters[index].ParameterType.FullName == "System.String" ? index : -1;
        }

        private static bool IsGoodKey(string text)
        {
            // Keys longer than 64 characters, or holding any control character, are rejected.
            if (string.IsNullOrEmpty(text) || text.Length > 64) return false;

            bool hasVisible = false;
            foreach (char c in text)
            {
                if (char.IsControl(c)) return false;
                if (!char.IsWhiteSpace(c)) hasVisible = true;
            }
            // Whitespace-only text such as "  " is rejected, while "a b" passes.
            return hasVisible;
        }

        private static readonly HashSet<string> SetNames = new HashSet<string> { "set_Item", "Add" };
        private static readonly HashSet<string> LookupNames = new HashSet<string> { "get_Item", "ContainsKey", "TryGetValue", "Remove" };
    }
}
