/*
 * Raises item stack limits at runtime by reflecting over the item catalogue of a loaded assembly
 * named "ItemStatsSystem", and adds an F9 settings window that stores Safe Mode and a multiplier
 * in PlayerPrefs. Start schedules ApplyStackChanges several times; each pass finds the collection
 * singleton and its entry list, resolves each entry to a full item object, and searches that
 * object graph for an integer stack-limit member. Keyword rules over display names, categories,
 * flags and numeric probes sort each item into boosted, left alone, or forced to 1. Static fields
 * carry state across passes: a flag that stops further passes once one finishes, and the set of
 * type ids already handled so that a retried pass does not multiply the same item twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StackableItems
{
    /// <summary>
    /// Every member but the Unity callbacks is static, so the applied flag and the processed-id set
    /// are shared across all instances of this component.
    /// </summary>
    public class StackableItemsBoot : MonoBehaviour
    {
        // ---------- Settings ----------
        private const string PREF_SAFE_MODE = "StackableItems.SafeMode";   // 1=ON (default), 0=OFF
        private const string PREF_MULTIPLIER = "StackableItems.Multiplier";  // 2, 4, or 6 (default 2)

        /// <summary>
        /// Read from PlayerPrefs on each access, so it reflects the last button press; a missing
        /// key counts as ON.
        /// </summary>
        private static bool SafeMode
        {
            get { return UnityEngine.PlayerPrefs.GetInt(PREF_SAFE_MODE, 1) == 1; }
        }
        /// <summary>
        /// Any stored value other than 2, 4 or 6 falls back to 2, e.g. a stored 3 or 0 yields 2.
        /// </summary>
        private static int Multiplier
        {
            get
            {
                int m = UnityEngine.PlayerPrefs.GetInt(PREF_MULTIPLIER, 2);
                return (m == 2 || m == 4 || m == 6) ? m : 2;
            }
        }
        private static int OneToN_ByMultiplier(int mult)
        {
            return (mult / 2) * 5; // 2->5, 4->10, 6->15
        }

        // ---------- Behavior ----------
        private static bool applied = false;
        /// <summary>
        /// Type ids whose stack member was already changed, classified or left as is; only
        /// consulted when a getter method was found for the collection.
        /// </summary>
        private static readonly HashSet<int> processedTypeIds = new HashSet<int>();
        
        // Run a few passes to catch late additions
        private static readonly float[] PASS_DELAYS = new float[]{ 1.5f, 5.0f, 10.0f };
        /// <summary>
        /// Counts calls to ApplyStackChanges, including those that return early because a pass
        /// already completed.
        /// </summary>
        private static int passesRun = 0;

        // Known non-stackable type IDs
        private static readonly HashSet<int> NonStackableTypeIds = new HashSet<int>() { 1045 };

        // Try multiple stack field names across builds
        private static readonly string[] StackNameCandidates = new[]
        {
            "MaxStackCount","maxStackCount","MaxStack","maxStack","StackLimit","stackLimit",
            "StackingLimit","stackingLimit","StackSize","stackSize","MaxCount","maxCount",
            "MaxAmount","maxAmount","MaxQuantity","maxQuantity","Capacity","capacity"
        };

        // Display name members, read in this order
        private static readonly string[] DisplayNameCandidates = new[]
        {
            "displayName", "DisplayName", "name", "Name", "shortName", "ShortName", "localizedName", "LocalizedName", "title", "Title", "label", "Label"
        };

        // Gear/weapon keywords
        private static readonly string[] GearKeywords = new[]
        {
            "weapon","firearm","gun","rifle","pistol","shotgun","smg","sniper","lmg",
            "helmet","armor","armour","vest","rig","backpack","carrier","clothing","apparel",
            "boots","gloves","mask","gasmask","goggles","earpiece","headset","holster","plate",
            "chest","face","visor"
        };

        // Attachments / weapon parts
        private static readonly string[] AttachmentKeywords = new[]
        {
            "attachment","attachments","weaponmod","weapon_mod","weapon part","weapon parts",
            "weaponpart","weaponparts","gun part","gun parts",
            "rail","mount","grip","foregrip","handguard","stock","buttstock","pistol grip",
            "barrel","muzzle","brake","compensator","flash hider","suppressor","silencer",
            "gas block","receiver","upper","lower","bolt","charging handle","dust cover",
            "buffer tube","optic","optics","scope","sight","red dot","laser","light",
            "tactical device","mag","magazine","drum","bipod"
        };

        // Weapon name guards
        private static readonly string[] WeaponNameKeywords = new[]
        {
            "ak-"," ak","akm","ak74","ak-47","ak47","ak-74","ak 47","ak 74","m4","ar-15","ar15","scar",
            "famas","aug","svd","mosin","nagant","vepr","saiga","mp5","mpx","mp7","mp9","vector",
            "uzi","pp-19","pp19","p90","kriss","usp-45","usp45","glock","g17","g19","usp","p226",
            "p320","cz75","deagle","desert eagle","benelli","spas","m249","rpk","revolver","carbine"
        };

        // Ammo words (ensure not treated as gear)
        private static readonly string[] AmmoHints = new[]
        {
            "ammo","ammunition","bullet","bullets","round","rounds","cartridge","cartridges",
            "shell","shells","shotshell","slug","pellet","pellets"
        };

        // Melee weapons
        private static readonly string[] MeleeKeywords = new[]
        {
            "melee","hatchet","hammer","sledge","mallet","pickaxe","pick-axe","machete",
            "knife","dagger","sword","club","bat","crowbar","axe","tomahawk","wrench"
        };

        // Safe resource buckets
        private static readonly string[] SafeResourceHints = new[]
        {
            "resource","resources","material","materials","craft","crafting","component","components",
            "electronic","electronics","electronic parts","electrical","battery","batteries","junk",
            "loot","misc","supply","supplies","bolt","bolts","melee injector"
        };

        /// <summary>
        /// ClassifyItem only ever returns SafeStackable or GearWeapon.
        /// </summary>
        private enum ItemClass { Unknown, SafeStackable, GearWeapon }

        // ---------- Lifecycle ----------
        private void Start()
        {
            // The logged values come from PlayerPrefs at this moment; each pass reads them again
            // when it starts.
            UnityEngine.Debug.Log($"[Stackable Items] Safe Mode: {(SafeMode ? "ON (default)" : "OFF")}, Multiplier: {Multiplier}x");
            // Each delay schedules its own call; a later call only does work if no earlier pass
            // reached the end of its try block, so the delays act as retries while the catalogue
            // is still loading.
            foreach (var delay in PASS_DELAYS)
                Invoke(nameof(ApplyStackChanges), delay);
        }

        // ---------- Settings UI ----------
        private bool showPanel = false;
        /// <summary>
        /// Position and size of the settings window, kept between frames so a dragged window stays
        /// where it was left.
        /// </summary>
        private Rect windowRect;
        /// <summary>
        /// Reset never happens, so the window is centred only the first time it opens and reopens
        /// at its last position.
        /// </summary>
        private bool windowRectInitialized = false;
        /// <summary>
        /// Fixed id for GUI.ModalWindow, which tracks windows across frames by this number.
        /// </summary>
        private const int WINDOW_ID = 5913626;

        /// <summary>
        /// Polls once per frame; each detected press flips the panel between shown and hidden.
        /// </summary>
        private void Update()
        {
            if (WasF9PressedThisFrame())
                showPanel = !showPanel;
        }

        /// <summary>
        /// Works whether or not the Input System package is present, since it looks the type up by
        /// name at runtime instead of referencing it.
        /// </summary>
        private static bool WasF9PressedThisFrame()
        {
            // Prefer new Input System if present
            var kbType = System.Type.GetType("UnityEngine.InputSystem.Keyboard, Unity.InputSystem");
            // When Keyboard.current, f9Key or wasPressedThisFrame cannot be read, or reading
            // throws, control drops to the legacy Input call below.
            if (kbType != null)
            {
                try
                {
                    var current = kbType.GetProperty("current")?.GetValue(null);
                    if (current != null)
                    {
                        var f9Key = kbType.GetProperty("f9Key")?.GetValue(current);
                        if (f9Key != null)
                        {
                            var pressedProp = f9Key.GetType().GetProperty("wasPressedThisFrame");
                            if (pressedProp != null && pressedProp.PropertyType == typeof(bool))
                                return (bool)pressedProp.GetValue(f9Key);
                        }
                    }
                }
                catch { }
            }
            return Input.GetKeyDown(KeyCode.F9);
        }

        /// <summary>
        /// Unity may call OnGUI several times per frame; drawing happens only while showPanel is
        /// set.
        /// </summary>
        private void OnGUI()
        {
            if (!showPanel) return;

            // Center the modal once on open (user can drag it afterwards)
            if (!windowRectInitialized)
            {
                // Example: on a 1920×1080 screen the 420×220 window starts at x = 960 − 210 = 750,
                // y = 540 − 110 = 430.
                float w = 420f;
                float h = 220f;
                windowRect = new Rect(
                    Screen.width  / 2f - w / 2f,
                    Screen.height / 2f - h / 2f,
                    w, h);
                windowRectInitialized = true;
            }

            // ModalWindow returns the rect after any drag inside DrawSettingsWindow, and storing
            // it back is what lets the window move.
            windowRect = GUI.ModalWindow(WINDOW_ID, windowRect, DrawSettingsWindow, "Stackable Items – Settings");
        }

        /// <summary>
        /// Each button writes and saves its PlayerPrefs key at once but does not rerun a pass; the
        /// ✓ marks reflect the saved values on the next repaint.
        /// </summary>
        private void DrawSettingsWindow(int id)
        {
            GUILayout.Space(6f);
            GUILayout.Label("Safe Mode (recommended)");
            GUILayout.Label("ON: Weapon mods, Totems, and Graphics Cards are stackable.\nOFF: They become non-stackable (size = 1) after restart.");

            GUILayout.BeginHorizontal();
            // Read once here so both buttons label themselves from the same value during this
            // draw.
            bool isOn = SafeMode;
            if (GUILayout.Button(isOn ? "ON ✓" : "ON"))
            {
                PlayerPrefs.SetInt(PREF_SAFE_MODE, 1);
                PlayerPrefs.Save();
                UnityEngine.Debug.Log($"[Stackable Items] Safe Mode set to ON (applies next launch).");
            }
            if (GUILayout.Button(!isOn ? "OFF ✓" : "OFF"))
            {
                PlayerPrefs.SetInt(PREF_SAFE_MODE, 0);
                PlayerPrefs.Save();
                UnityEngine.Debug.Log($"[Stackable Items] Safe Mode set to OFF (applies next launch).");
            }
            GUILayout.EndHorizontal();

            GUILayout.Space(10f);
            GUILayout.Label("Stacking Multiplier");
            // Example with 4×: a base stack of 20 becomes 80 and a base of 1 becomes 10.
            GUILayout.Label("Affects boosted items. Base≥2 → base × multiplier. Base=1 → 5/10/15.");

            GUILayout.BeginHorizontal();
            // Read once so all three multiplier buttons compare against one value during this
            // draw.
            int curMul = Multiplier;
            if (GUILayout.Button((curMul == 2) ? "2× ✓" : "2×"))
            {
                PlayerPrefs.SetInt(PREF_MULTIPLIER, 2);
                PlayerPrefs.Save();
                UnityEngine.Debug.Log($"[Stackable Items] Multiplier set to 2× (applies next launch).");
            }
            if (GUILayout.Button((curMul == 4) ? "4× ✓" : "4×"))
            {
                PlayerPrefs.SetInt(PREF_MULTIPLIER, 4);
                PlayerPrefs.Save();
                UnityEngine.Debug.Log($"[Stackable Items] Multiplier set to 4× (applies next launch).");
            }
            if (GUILayout.Button((curMul == 6) ? "6× ✓" : "6×"))
            {
                PlayerPrefs.SetInt(PREF_MULTIPLIER, 6);
                PlayerPrefs.Save();
                UnityEngine.Debug.Log($"[Stackable Items] Multiplier set to 6× (applies next launch).");
            }
            GUILayout.EndHorizontal();

            GUILayout.Space(12f);
            GUILayout.Label("Changes apply on the next launch.");
            GUILayout.Label("Press F9 again to close this window.");

            // Only the top 20 pixels of the window act as the drag handle; the huge width just
            // covers any window width.
            GUI.DragWindow(new Rect(0, 0, 10000, 20));
        }

        // ---------- Core ----------
        private static bool ContainsAny(string s, params string[] keys)
        {
            // Lowercases only the input, so every key passed in must already be lowercase to
            // match.
            if (string.IsNullOrEmpty(s)) return false;
            s = s.ToLowerInvariant();
            foreach (var k in keys)
                if (!string.IsNullOrEmpty(k) && s.Contains(k)) return true;
            return false;
        }

        private static bool IsEnumerableNonString(Type t)
        {
            // Strings implement IEnumerable over their characters, so they are excluded to keep
            // text members from being treated as item lists.
            return typeof(IEnumerable).IsAssignableFrom(t) && t != typeof(string);
        }

        /// <summary>
        /// Excludes long and ulong, so stack limits stored in 64-bit members are never found by
        /// FindStackMember.
        /// </summary>
        private static bool IsIntLike(Type t) =>
            t == typeof(int) || t == typeof(short) || t == typeof(byte) ||
            t == typeof(uint) || t == typeof(ushort) || t == typeof(sbyte);

        /// <summary>
        /// Wider than IsIntLike; used for type ids, where values are then converted with
        /// Convert.ToInt32.
        /// </summary>
        private static bool IsNumericLike(Type t) =>
            IsIntLike(t) || t == typeof(long) || t == typeof(ulong) ||
            t == typeof(float) || t == typeof(double) || t == typeof(decimal);

        // ---------- Get/Set helpers ----------
        private static int GetInt(MemberInfo m, object obj)
        {
            try
            {
                // Returns 0 when the value cannot be read or does not fit an int (for example a
                // uint above int.MaxValue); callers treat 0 as "no usable stack value".
                if (m is FieldInfo f) return Convert.ToInt32(f.GetValue(obj));
                if (m is PropertyInfo p)
                {
                    // A property with no getter of any visibility falls back to the compiler-named
                    // backing field of an auto-property, looked up on the object's runtime type.
                    if (p.GetGetMethod(true) != null)
                        return Convert.ToInt32(p.GetValue(obj));
                    // auto property fallback: <Name>k__BackingField
                    var backing = obj.GetType().GetField("<" + p.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (backing != null) return Convert.ToInt32(backing.GetValue(obj));
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Failures are silent. The value is converted to the member's type, so a value that does
        /// not fit a short, byte or other non-int member is not written while the caller still
        /// counts it as changed.
        /// </summary>
        private static void SetInt(MemberInfo m, object obj, int value)
        {
            try
            {
                if (m is FieldInfo f) { f.SetValue(obj, Convert.ChangeType(value, f.FieldType)); return; }
                if (m is PropertyInfo p)
                {
                    // A get-only auto-property has no setter, so the write goes to its backing
                    // field instead.
                    if (p.GetSetMethod(true) != null) { p.SetValue(obj, Convert.ChangeType(value, p.PropertyType)); return; }
                    var backing = obj.GetType().GetField("<" + p.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (backing != null) backing.SetValue(obj, Convert.ChangeType(value, backing.FieldType));
                }
            }
            catch { }
        }

        /// <summary>
        /// Search order: each candidate name as a property, then as a field, before any looser
        /// match; the looser pass takes the first int-like property, then field, whose name
        /// contains "stack" or "count" in any case.
        /// </summary>
        private static MemberInfo FindStackMember(Type t)
        {
            foreach (var n in StackNameCandidates)
            {
                var p = t.GetProperty(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (p != null && IsIntLike(p.PropertyType)) return p;
                var f = t.GetField(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null && IsIntLike(f.FieldType)) return f;
            }
            // Member order from GetProperties and GetFields is not guaranteed, so when several
            // names contain "stack" or "count" the one returned may vary.
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                if (IsIntLike(p.PropertyType) && (p.Name.IndexOf("stack", StringComparison.OrdinalIgnoreCase) >= 0 || p.Name.IndexOf("count", StringComparison.OrdinalIgnoreCase) >= 0))
                    return p;
            foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                if (IsIntLike(f.FieldType) && (f.Name.IndexOf("stack", StringComparison.OrdinalIgnoreCase) >= 0 || f.Name.IndexOf("count", StringComparison.OrdinalIgnoreCase) >= 0))
                    return f;
            return null;
        }

        /// <summary>
        /// Depth-first search through the object graph for the first object whose type has a stack
        /// member, returning that member and the object that owns it; both are null when nothing is
        /// found within maxDepth.
        /// </summary>
        private static MemberInfo FindStackMemberDeep(object root, int maxDepth, out object owner)
        {
            owner = null;
            if (root == null) return null;

            // Reference identity, not Equals, decides whether an object was seen, so cycles in the
            // graph end instead of looping and distinct objects that compare equal are each
            // visited.
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            var stack = new Stack<(object, int)>();
            stack.Push((root, 0));
            seen.Add(root);

            while (stack.Count > 0)
            {
                var (obj, depth) = stack.Pop();
                if (obj == null) continue;

                var t = obj.GetType();
                var m = FindStackMember(t);
                // The root is tested first, so an entry that holds its own stack member is its own
                // owner.
                if (m != null) { owner = obj; return m; }

                // Objects at maxDepth are still tested for a stack member but their children are
                // not queued; with 8, objects up to nine levels deep are inspected.
                if (depth >= maxDepth) continue;

                const BindingFlags bf = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

                foreach (var p in t.GetProperties(bf))
                {
                    try
                    {
                        // Indexers need arguments for GetValue, so they cannot be read without an
                        // index and are passed over.
                        if (p.GetIndexParameters().Length > 0) continue;
                        var pt = p.PropertyType;
                        // Value-type and string members are not descended into, so a stack member
                        // that lives inside a struct is never reached.
                        if (pt.IsValueType || pt == typeof(string)) continue;
                        var val = p.GetValue(obj);
                        if (val == null) continue;

                        // A collection contributes its elements one level deeper, not itself, so
                        // list wrappers do not use up depth on their own.
                        if (val is IEnumerable e && !(val is string))
                        {
                            foreach (var it in e)
                                if (it != null && seen.Add(it)) stack.Push((it, depth + 1));
                        }
                        else
                        {
                            // Adding to seen before pushing keeps an object reached by two paths
                            // from being queued twice.
                            if (seen.Add(val)) stack.Push((val, depth + 1));
                        }
                    }
                    catch { }
                }

                // Fields are pushed after properties and the stack is last-in-first-out, so
                // objects reached through fields are examined before those reached through
                // properties.
                foreach (var f in t.GetFields(bf))
                {
                    try
                    {
                        var ft = f.FieldType;
                        if (ft.IsValueType || ft == typeof(string)) continue;
                        var val = f.GetValue(obj);
                        if (val == null) continue;

                        if (val is IEnumerable e && !(val is string))
                        {
                            foreach (var it in e)
                                if (it != null && seen.Add(it)) stack.Push((it, depth + 1));
                        }
                        else
                        {
                            if (seen.Add(val)) stack.Push((val, depth + 1));
                        }
                    }
                    catch { }
                }
            }
            return null;
        }

        // ---------- Item inspection ----------
        private static bool IsMeleeLike(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            s = s.ToLowerInvariant();
            foreach (var k in MeleeKeywords) if (s.Contains(k)) return true;
            return false;
        }

        private static bool NameIsMeleeInjector(string dnLower)
        {
            return !string.IsNullOrEmpty(dnLower) && dnLower.Contains("melee injector");
        }

        private static bool IsAmmoLike(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            s = s.ToLowerInvariant();
            foreach (var k in AmmoHints) if (s.Contains(k)) return true;
            return false;
        }

        private static bool IsTotemString(string s) =>
            !string.IsNullOrEmpty(s) && s.IndexOf("totem", StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// Per candidate name the property is tried before the field; the first non-null value
        /// wins, and an empty string is returned as is rather than skipped.
        /// </summary>
        private static string TryGetString(object obj, string[] candidates)
        {
            if (obj == null) return null;
            var t = obj.GetType();
            const BindingFlags BF = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            foreach (var n in candidates)
            {
                var p = t.GetProperty(n, BF);
                if (p != null)
                {
                    // A getter that throws is ignored, and the field with the same name is still
                    // tried.
                    try { var v = p.GetValue(obj); if (v != null) return v.ToString(); } catch { }
                }
                var f = t.GetField(n, BF);
                if (f != null)
                {
                    try { var v = f.GetValue(obj); if (v != null) return v.ToString(); } catch { }
                }
            }
            return null;
        }

        /// <summary>
        /// Only members declared exactly as bool count; the first one that reads true ends the
        /// search.
        /// </summary>
        private static bool IsTrueBool(object o, params string[] names)
        {
            if (o == null) return false;
            var t = o.GetType();
            const BindingFlags BF = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var n in names)
            {
                var p = t.GetProperty(n, BF);
                if (p != null && p.PropertyType == typeof(bool))
                {
                    try { if ((bool)p.GetValue(o)) return true; } catch { }
                }
                var f = t.GetField(n, BF);
                if (f != null && f.FieldType == typeof(bool))
                {
                    try { if ((bool)f.GetValue(o)) return true; } catch { }
                }
            }
            return false;
        }

        /// <summary>
        /// Any member whose value converts to a double above zero counts, including numeric
        /// strings; negatives and zero do not, and values that fail to convert are skipped.
        /// </summary>
        private static bool HasNonZeroNumber(object o, params string[] names)
        {
            if (o == null) return false;
            var t = o.GetType();
            const BindingFlags BF = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var n in names)
            {
                var p = t.GetProperty(n, BF);
                if (p != null)
                {
                    try { var v = p.GetValue(o); if (v is IConvertible && Convert.ToDouble(v) > 0) return true; } catch { }
                }
                var f = t.GetField(n, BF);
                if (f != null)
                {
                    try { var v = f.GetValue(o); if (v is IConvertible && Convert.ToDouble(v) > 0) return true; } catch { }
                }
            }
            return false;
        }

        /// <summary>
        /// A boxed value type is never null, so any readable int or struct member with one of these
        /// names counts, as does an empty collection.
        /// </summary>
        private static bool HasAnyObject(object o, params string[] names)
        {
            if (o == null) return false;
            var t = o.GetType();
            const BindingFlags BF = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var n in names)
            {
                var p = t.GetProperty(n, BF);
                if (p != null)
                {
                    try { if (p.GetValue(o) != null) return true; } catch { }
                }
                var f = t.GetField(n, BF);
                if (f != null)
                {
                    try { if (f.GetValue(o) != null) return true; } catch { }
                }
            }
            return false;
        }

        private static bool SlotLooksEquippable(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            s = s.ToLowerInvariant();
            // Substring tests, so "chest rig" or "primary weapon" both match.
            var hints = new[] { "head", "helmet", "face", "chest", "armor", "armour", "rig", "backpack", "ear", "eyes", "mask", "holster", "primary", "secondary" };
            foreach (var h in hints) if (s.Contains(h)) return true;
            return false;
        }

        /// <summary>
        /// Falls back to the type name, and to "&lt;?&gt;" for null, so the result is never empty.
        /// </summary>
        private static string GetDisplayName(object o) =>
            TryGetString(o, DisplayNameCandidates) ??
            o?.GetType().Name ?? "<?>";

        /// <summary>
        /// Returns the first non-null value among these names as text, so a type, enum or slot
        /// member can stand in for the category when no category member exists.
        /// </summary>
        private static string GetCategoryLabel(object o) =>
            TryGetString(o, new[] { "category","Category","itemCategory","ItemCategory","type","Type","itemType","ItemType","kind","Kind","class","Class","group","Group","family","Family","subtype","Subtype","slot","Slot","equipSlot","EquipSlot","equipmentSlot","EquipmentSlot" });

        /// <summary>
        /// Tries the owner, then the root, then the item, def, template or data child of each,
        /// taking the first non-empty name; only then does it fall back to GetDisplayName on the
        /// owner.
        /// </summary>
        private static string GetAnyDisplayName(object owner, object root)
        {
            var dn = TryGetString(owner, DisplayNameCandidates);
            if (!string.IsNullOrEmpty(dn)) return dn;
            dn = TryGetString(root, DisplayNameCandidates);
            if (!string.IsNullOrEmpty(dn)) return dn;

            var subKeys = new[] { "item", "Item", "def", "Def", "template", "Template", "data", "Data" };
            foreach (var obj in new[] { owner, root })
            {
                if (obj == null) continue;
                foreach (var k in subKeys)
                {
                    try
                    {
                        var t = obj.GetType();
                        var p = t.GetProperty(k, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        if (p != null)
                        {
                            var child = p.GetValue(obj);
                            var dn2 = TryGetString(child, DisplayNameCandidates);
                            if (!string.IsNullOrEmpty(dn2)) return dn2;
                        }
                        var f = t.GetField(k, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        if (f != null)
                        {
                            var child = f.GetValue(obj);
                            var dn2 = TryGetString(child, DisplayNameCandidates);
                            if (!string.IsNullOrEmpty(dn2)) return dn2;
                        }
                    }
                    catch { }
                }
            }
            return GetDisplayName(owner);
        }

        /// <summary>
        /// GetDisplayName falls back to the type name, so an owner or root whose type name contains
        /// "totem" also counts.
        /// </summary>
        private static bool LooksLikeTotem(object owner, object root)
        {
            var dn  = GetDisplayName(owner) ?? "";
            var dn2 = GetDisplayName(root)  ?? "";
            var cl  = GetCategoryLabel(owner) ?? "";
            var cl2 = GetCategoryLabel(root)  ?? "";
            return IsTotemString(dn) || IsTotemString(dn2) || IsTotemString(cl) || IsTotemString(cl2);
        }

        /// <summary>
        /// Uses the same substring test as ContainsAny with the safe-resource list, which also
        /// contains "bolt" and "melee injector".
        /// </summary>
        private static bool HasSafeResourceHint(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            s = s.ToLowerInvariant();
            foreach (var h in SafeResourceHints) if (s.Contains(h)) return true;
            return false;
        }

        /// <summary>
        /// Builds the text logged for skipped gear; it checks fewer rules than ClassifyItem (no
        /// ammo, safe hints, keys, melee or slot names), so an item skipped for one of those gets
        /// the closing SAFE line as its reason.
        /// </summary>
        private static string ExplainClassification(object owner, bool safeMode)
        {
            var cat = GetCategoryLabel(owner);
            var dn  = GetDisplayName(owner);

            if (!string.IsNullOrEmpty(cat))
            {
                if (!safeMode)
                {
                    foreach (var k in AttachmentKeywords)
                        if (cat.ToLowerInvariant().Contains(k))
                            return $"ATTACHMENT: category '{cat}' matched '{k}'";
                }
                foreach (var k in GearKeywords)
                    if (cat.ToLowerInvariant().Contains(k))
                        return $"GEAR: category '{cat}' matched '{k}'";
            }

            if (!string.IsNullOrEmpty(dn))
            {
                if (!safeMode)
                {
                    foreach (var k in AttachmentKeywords)
                        if (dn.ToLowerInvariant().Contains(k))
                            return $"ATTACHMENT: name '{dn}' matched '{k}'";
                }
                foreach (var k in WeaponNameKeywords)
                    if (dn.ToLowerInvariant().Contains(k))
                        return $"GEAR: name '{dn}' matched '{k}'";
            }

            if (!safeMode && IsTrueBool(owner, "isAttachment","IsAttachment","isMod","IsMod","isWeaponPart","IsWeaponPart"))
                return "ATTACHMENT: flag";
            if (IsTrueBool(owner, "isEquippable","equippable","isEquipment","isWearable","isWeapon"))
                return "GEAR: equippable flag";
            if (HasNonZeroNumber(owner, "durability","Durability","maxDurability","MaxDurability","armor","Armor","armorPoints","ArmorPoints","armorClass","ArmorClass"))
                return "GEAR: durability/armor present";
            if (HasAnyObject(owner, "mods","Mods","attachments","Attachments","modSlots","ModSlots","slots","Slots","sockets","Sockets"))
                return "GEAR: has mod slots";

            return $"SAFE: name='{dn}', category='{cat}'";
        }

        /// <summary>
        /// Rules run in a fixed order and the first match decides, so moving a check changes
        /// results: for example "battery" contains the melee keyword "bat", and only the earlier
        /// safe-hint check keeps batteries stackable.
        /// </summary>
        private static ItemClass ClassifyItem(object owner, bool safeMode)
        {
            if (owner == null) return ItemClass.SafeStackable;

            // Both strings are lowercased once here, so the keyword lists below, which are all
            // lowercase, can use plain Contains.
            var catL = (GetCategoryLabel(owner) ?? "").ToLowerInvariant();
            var dnL  = (GetDisplayName(owner)  ?? "").ToLowerInvariant();

            // 0) Ammo → safe
            if (IsAmmoLike(dnL) || IsAmmoLike(catL))
                return ItemClass.SafeStackable;

            // 1) GLOBAL SAFE explicit hints (incl. Melee Injector)
            if (HasSafeResourceHint(catL) || HasSafeResourceHint(dnL) || ContainsAny(dnL, "battery","batteries","bolt","bolts"))
                return ItemClass.SafeStackable;
            // Covers "melee stimulant", which the safe-resource list does not contain, before the
            // melee keyword check below could catch the word "melee".
            if (ContainsAny(dnL, "melee injector", "melee stimulant") || ContainsAny(catL, "melee injector", "melee stimulant"))
                return ItemClass.SafeStackable;

            // 1.5) Keys/safe keys → gear
            if (dnL?.Contains("key") == true || catL?.Contains("key") == true || dnL?.Contains("safe") == true)
                return ItemClass.GearWeapon;

            // 2) Melee names → gear
            if (IsMeleeLike(dnL) || IsMeleeLike(catL))
                return ItemClass.GearWeapon;

            // 3) Category gear/attachment guards
            if (!string.IsNullOrEmpty(catL))
            {
                // A category containing any gear word denies the item regardless of mode;
                // attachment words deny it only with Safe Mode OFF.
                foreach (var k in GearKeywords)
                    if (catL.Contains(k)) return ItemClass.GearWeapon;

                if (!safeMode)
                    foreach (var k in AttachmentKeywords)
                        if (catL.Contains(k)) return ItemClass.GearWeapon;

                if (SlotLooksEquippable(catL))
                    return ItemClass.GearWeapon;
            }

            // 4) Name gear/attachment guards
            if (!string.IsNullOrEmpty(dnL))
            {
                // Matches are substring based, so short keys such as " ak" or "m4" also hit any
                // name containing them.
                foreach (var k in WeaponNameKeywords)
                    if (dnL.Contains(k)) return ItemClass.GearWeapon;

                if (!safeMode)
                    foreach (var k in AttachmentKeywords)
                        if (dnL.Contains(k)) return ItemClass.GearWeapon;
            }

            // 5) Numeric/flag gear probes (skip if safe-hints matched)
            bool hasSafeHintLocal = HasSafeResourceHint(catL) || HasSafeResourceHint(dnL) || ContainsAny(dnL,"battery","batteries","melee injector","melee stimulant");
            if (!hasSafeHintLocal)
            {
                // These reflection probes run only after all name and category rules have passed
                // the item; an equippable flag, positive durability or armour, or any mod-slot
                // member makes it gear.
                if (IsTrueBool(owner, "isEquippable","equippable","isEquipment","isWearable","isWeapon"))
                    return ItemClass.GearWeapon;

                if (HasNonZeroNumber(owner, "durability","Durability","maxDurability","MaxDurability","armor","Armor","armorPoints","ArmorPoints","armorClass","ArmorClass"))
                    return ItemClass.GearWeapon;

                if (HasAnyObject(owner, "mods","Mods","attachments","Attachments","modSlots","ModSlots","slots","Slots","sockets","Sockets"))
                    return ItemClass.GearWeapon;
            }

            // 6) Default safe
            return ItemClass.SafeStackable;
        }

        /// <summary>
        /// Returns -1 when the entry is null or none of the names is readable; each name is tried
        /// as a field before a property, and a value that fails conversion moves on to the next
        /// name.
        /// </summary>
        private static int ReadTypeId(object entryObj)
        {
            if (entryObj == null) return -1;
            var t = entryObj.GetType();
            string[] candidates = { "typeID", "TypeID", "typeId", "id", "ID", "itemId", "ItemId", "ItemID" };

            foreach (var nm in candidates)
            {
                var f = t.GetField(nm, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null && IsNumericLike(f.FieldType))
                {
                    try { return Convert.ToInt32(f.GetValue(entryObj)); } catch { }
                }
                var p = t.GetProperty(nm, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (p != null && IsNumericLike(p.PropertyType))
                {
                    try { return Convert.ToInt32(p.GetValue(entryObj)); } catch { }
                }
            }
            return -1;
        }

        /// <summary>
        /// Picks a method on the collection that takes one int-like argument and returns a value;
        /// each candidate is really called with the sample id, and the first one returning non-null
        /// is chosen.
        /// </summary>
        private static MethodInfo FindGetter(Type collType, object instance, int sampleTypeId)
        {
            var bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var all = collType.GetMethods(bf)
                .Where(m =>
                {
                    var ps = m.GetParameters();
                    return ps.Length == 1 && IsIntLike(ps[0].ParameterType) && m.ReturnType != typeof(void);
                })
                .ToArray();

            // Names are matched as substrings in this order, so every method containing "GetItem"
            // is tried before those containing "Get", which matches many more.
            string[] commonNames = { "GetItem", "GetById", "GetByID", "Get", "Find", "Resolve", "GetEntry" };

            foreach (var preferred in commonNames)
            {
                foreach (var m in all.Where(mm => mm.Name.IndexOf(preferred, StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    try { var r = m.Invoke(instance, new object[] { sampleTypeId }); if (r != null) { UnityEngine.Debug.Log($"[Stackable Items] Using getter method: {m.Name}({m.GetParameters()[0].ParameterType.Name}) -> {m.ReturnType.FullName}"); return m; } } catch { }
                }
            }

            // When no preferred name works, any qualifying method is tried in reflection order.
            foreach (var m in all)
            {
                try { var r = m.Invoke(instance, new object[] { sampleTypeId }); if (r != null) { UnityEngine.Debug.Log($"[Stackable Items] Using fallback getter: {m.Name} -> {m.ReturnType.FullName}"); return m; } } catch { }
            }

            return null;
        }

        /// <summary>
        /// One pass over the whole catalogue; returns early without setting applied when the
        /// assembly, collection, singleton or entry list is not yet available, so a later scheduled
        /// call retries.
        /// </summary>
        private void ApplyStackChanges()
        {
            passesRun++;
            if (applied)
            {
                UnityEngine.Debug.Log("[Stackable Items] Already applied; skipping.");
                return;
            }

            try
            {
                // Matches the assembly by its simple name among those already loaded into the
                // domain; nothing is loaded here.
                var itemStatsAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "ItemStatsSystem");
                if (itemStatsAssembly == null) { UnityEngine.Debug.Log("[Stackable Items] ItemStatsSystem assembly not loaded."); return; }

                // Takes the first type, in GetTypes order, whose full name contains the text in
                // any case; GetTypes throwing ends the pass through the outer catch.
                var collectionType = itemStatsAssembly.GetTypes().FirstOrDefault(t => t.FullName != null && t.FullName.IndexOf("ItemAssetsCollection", StringComparison.OrdinalIgnoreCase) >= 0);
                if (collectionType == null) { UnityEngine.Debug.Log("[Stackable Items] Couldn’t find ItemAssetsCollection."); return; }

                // The singleton is the first non-null static property, then static field, whose
                // declared type is the collection type itself.
                object singleton = null;
                foreach (var p in collectionType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                {
                    if (p.PropertyType == collectionType) { try { singleton = p.GetValue(null); } catch { } if (singleton != null) { UnityEngine.Debug.Log($"[Stackable Items] Using singleton from property: {p.Name}."); break; } }
                }
                if (singleton == null)
                {
                    foreach (var f in collectionType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                    {
                        if (f.FieldType == collectionType) { try { singleton = f.GetValue(null); } catch { } if (singleton != null) { UnityEngine.Debug.Log($"[Stackable Items] Using singleton from field: {f.Name}."); break; } }
                    }
                }
                if (singleton == null) { UnityEngine.Debug.Log("[Stackable Items] Collection singleton not ready."); return; }

                IEnumerable entries = null;
                string chosenName = null;

                // Prefers a member literally named "entries", property before field, then the
                // first non-null enumerable property, then field, on the singleton.
                var entriesProp = collectionType.GetProperty("entries", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (entriesProp != null && IsEnumerableNonString(entriesProp.PropertyType))
                { try { entries = (IEnumerable)entriesProp.GetValue(singleton); chosenName = "entries"; } catch { } }
                if (entries == null)
                {
                    var entriesField = collectionType.GetField("entries", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (entriesField != null && IsEnumerableNonString(entriesField.FieldType))
                    { try { entries = (IEnumerable)entriesField.GetValue(singleton); chosenName = "entries"; } catch { } }
                }
                if (entries == null)
                {
                    var candProps = collectionType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    foreach (var p in candProps)
                        if (IsEnumerableNonString(p.PropertyType)) { try { entries = (IEnumerable)p.GetValue(singleton); chosenName = p.Name; } catch { } if (entries != null) break; }
                }
                if (entries == null)
                {
                    var candFields = collectionType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    foreach (var f in candFields)
                        if (IsEnumerableNonString(f.FieldType)) { try { entries = (IEnumerable)f.GetValue(singleton); chosenName = f.Name; } catch { } if (entries != null) break; }
                }
                if (entries == null) { UnityEngine.Debug.Log("[Stackable Items] No suitable entries list found."); return; }

                UnityEngine.Debug.Log($"[Stackable Items] Using item list '{chosenName}' with entries.");

                object sampleEntry = null;
                // Reads only the first element, and disposes the enumerator when it supports it,
                // to get a sample id for choosing a getter.
                var it = entries.GetEnumerator(); try { if (it.MoveNext()) sampleEntry = it.Current; } finally { (it as IDisposable)?.Dispose(); }
                // An empty list gives a plain object, which has none of the id members, so the id
                // is -1 and no getter is searched for.
                var sampleTypeId = ReadTypeId(sampleEntry ?? new object());
                var getter = sampleTypeId >= 0 ? FindGetter(collectionType, singleton, sampleTypeId) : null;
                if (getter == null) { UnityEngine.Debug.Log("[Stackable Items] No valid getter found; scanning entry graph."); }

                // Counters feed only the summary log; noStackField also counts entries whose stack
                // value is zero or negative.
                int changed = 0, total = 0;
                int deniedGearWeapons = 0, countMultiplied = 0, count1ToN = 0;
                int forcedTotemsToOne = 0, forcedGPUsToOne = 0, skippedAlreadyProcessed = 0, noStackField = 0;
                bool loggedFirst = false;

                // Settings are read once per pass so every entry in this pass uses the same mode
                // and multiplier.
                bool safeMode    = SafeMode;     // PlayerPrefs-backed
                int  multiplier  = Multiplier;
                // For a multiplier of 4 this gives 10: a base stack of 1 becomes 10.
                int  oneToNSet   = OneToN_ByMultiplier(multiplier); // 2->5, 4->10, 6->15
                UnityEngine.Debug.Log($"[Stackable Items] Pass: SafeMode={(safeMode ? "ON" : "OFF")}, Multiplier={multiplier}x, 1→{oneToNSet}.");

                foreach (var entryObj in entries)
                {
                    if (entryObj == null) continue;
                    total++;

                    // Without a getter, or when the getter throws or returns null, the raw entry
                    // itself is searched.
                    object workObj = entryObj;

                    int typeId = ReadTypeId(entryObj);
                    if (getter != null && typeId >= 0)
                    {
                        // Skipping ids already handled keeps a retried pass from multiplying the
                        // same limit again (20 → 40 → 80 with 2×); without a getter no id is
                        // skipped.
                        if (processedTypeIds.Contains(typeId)) { skippedAlreadyProcessed++; continue; }
                        try { var full = getter.Invoke(singleton, new object[] { typeId }); if (full != null) workObj = full; } catch { }
                    }

                    // The member may belong to a nested object, so later reads and writes go
                    // through owner, not workObj.
                    var member = FindStackMemberDeep(workObj, 8, out var owner);
                    if (member == null || owner == null) { noStackField++; continue; }

                    var displayName   = GetAnyDisplayName(owner, workObj);
                    if (!string.IsNullOrEmpty(displayName) && displayName.ToLowerInvariant().Contains("inject"))
                        UnityEngine.Debug.Log($"[Stackable Items] DEBUG — found '{displayName}' on {owner.GetType().FullName}");

                    var dnLower       = (displayName ?? "").ToLowerInvariant();
                    // Substring matches, so any name containing "gpu" counts.
                    var isGPU         = !string.IsNullOrEmpty(dnLower) && (dnLower.Contains("graphics card") || dnLower.Contains("video card") || dnLower.Contains("gpu"));
                    var looksLikeTotem = LooksLikeTotem(owner, workObj);

                    // Melee Injector override (before all other gates)
                    if (!string.IsNullOrEmpty(dnLower) && dnLower.Contains("injection_meleedamage"))
                    {
                        int cur = GetInt(member, owner);
                        if (cur > 0)
                        {
                            int target = (cur >= 2) ? cur * multiplier : oneToNSet;
                            if (target != cur)
                            {
                                SetInt(member, owner, target);
                                if (!loggedFirst) { loggedFirst = true; UnityEngine.Debug.Log($"[Stackable Items] First hit: {owner.GetType().FullName}.{member.Name} {cur} -> {target} (Melee Injector override)"); }
                                changed++;
                            }
                            // A limit of 0 or less leaves the id unrecorded, yet the entry still
                            // skips all later rules.
                            if (typeId >= 0) processedTypeIds.Add(typeId);
                        }
                        continue;
                    }

                    // Weapon Parts (override)
                    if (!string.IsNullOrEmpty(dnLower) &&
                        (dnLower.Contains("weaponparts") ||
                         dnLower.Contains("weaponpartslv2") ||
                         dnLower.Contains("weaponpartslv3") ||
                         dnLower.Contains("weaponpartspolluted")))
                    {
                        int cur = GetInt(member, owner);
                        // A limit of 0 or less skips the entry without recording its id.
                        if (cur <= 0) continue;
                        int target = (cur >= 2) ? cur * multiplier : oneToNSet;
                        if (target != cur)
                        {
                            SetInt(member, owner, target);
                            if (!loggedFirst) { loggedFirst = true; UnityEngine.Debug.Log($"[Stackable Items] First hit: {owner.GetType().FullName}.{member.Name} {cur} -> {target} (Weapon Parts override)"); }
                            changed++;
                        }
                        if (typeId >= 0) { processedTypeIds.Add(typeId); }
                        continue;
                    }

                    // Safe Mode OFF: force Totems / GPUs → 1
                    if (!safeMode && (isGPU || looksLikeTotem))
                    {
                        int cur = GetInt(member, owner);
                        if (cur != 1)
                        {
                            SetInt(member, owner, 1);
                            if (!loggedFirst) { loggedFirst = true; UnityEngine.Debug.Log($"[Stackable Items] First hit: {owner.GetType().FullName}.{member.Name} {cur} -> 1"); }
                            changed++;
                            if (isGPU) forcedGPUsToOne++; else forcedTotemsToOne++;
                        }
                        if (typeId >= 0) processedTypeIds.Add(typeId);
                        continue;
                    }

                    // Debug: show any items named "safe" with a quick summary
                    if (dnLower.Contains("safe"))
                        UnityEngine.Debug.Log($"[Stackable Items] DEBUG SAFE ITEM: name='{GetDisplayName(owner)}', category='{GetCategoryLabel(owner)}', type={owner.GetType().FullName}");

                    // Gear/weapon deny (rifles etc.)
                    var cls = ClassifyItem(owner, safeMode);
                    // Gear keeps its limit but its id is recorded, so retried passes skip it
                    // without classifying again.
                    if (cls == ItemClass.GearWeapon)
                    {
                        UnityEngine.Debug.Log($"[Stackable Items] SKIP (gear): {displayName} | {ExplainClassification(owner, safeMode)}");
                        deniedGearWeapons++;
                        if (typeId >= 0) processedTypeIds.Add(typeId);
                        continue;
                    }

                    // Non-stackable by known type ID
                    if (typeId >= 0 && NonStackableTypeIds.Contains(typeId))
                    {
                        var cur = GetInt(member, owner);
                        if (cur != 1)
                        {
                            SetInt(member, owner, 1);
                            changed++;
                            if (!loggedFirst) { loggedFirst = true; UnityEngine.Debug.Log($"[Stackable Items] First hit: {owner.GetType().FullName}.{member.Name} {cur} -> 1 (forced non-stackable; typeId {typeId})"); }
                        }
                        if (typeId >= 0) processedTypeIds.Add(typeId);
                        continue;
                    }

                    // Apply size adjustments for safe items
                    {
                        // A limit of 0 or less, which includes an unreadable member read as 0, is
                        // counted with the missing-member cases and left unrecorded.
                        int oldVal = GetInt(member, owner);
                        if (oldVal <= 0) { noStackField++; continue; }

                        int newVal = oldVal;
                        // Example with 2×: 12 becomes 24 and counts as multiplied; 1 becomes 5 and
                        // counts as 1→N.
                        if (oldVal >= 2) { newVal = oldVal * multiplier; countMultiplied++; }
                        else if (oldVal == 1) { newVal = oneToNSet; count1ToN++; }

                        // The id is still recorded so later passes do not revisit an entry that
                        // needed no change.
                        if (newVal == oldVal)
                        {
                            if (typeId >= 0) processedTypeIds.Add(typeId);
                            continue;
                        }

                        // The id is recorded after the write; when SetInt fails without an
                        // exception, the entry still counts as changed.
                        SetInt(member, owner, newVal);
                        if (typeId >= 0) processedTypeIds.Add(typeId);

                        if (!loggedFirst)
                        {
                            loggedFirst = true;
                            UnityEngine.Debug.Log($"[Stackable Items] First hit: {owner.GetType().FullName}.{member.Name} {oldVal} -> {newVal}");
                        }
                        changed++;
                    }
                }

                UnityEngine.Debug.Log($"[Stackable Items] Done. Changed: {changed}/{total}. Denied gear: {deniedGearWeapons}, multiplied≥2: {countMultiplied}, 1→{oneToNSet}: {count1ToN}, forced Totems→1: {forcedTotemsToOne}, forced GPUs→1: {forcedGPUsToOne}, already processed: {skippedAlreadyProcessed}, no stack field: {noStackField}.");
                // Once a pass reaches here, every later scheduled call logs "Already applied" and
                // returns, so only one complete pass changes limits.
                applied = true;

                if (passesRun >= PASS_DELAYS.Length) applied = true;
                UnityEngine.Debug.Log($"[Stackable Items] Pass {passesRun}/{PASS_DELAYS.Length} complete.");
            }
            catch (Exception e)
            {
                // An exception leaves applied false, so the next scheduled call runs a new pass;
                // entries changed before the exception and recorded by id are skipped in that
                // pass.
                UnityEngine.Debug.LogError("[Stackable Items] Error: " + e);
            }
        }
    }
}
