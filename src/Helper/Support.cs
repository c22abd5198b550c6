/*
 * Keeps per-neighbor records of which units, buildings and invasions have already been supported,
 * as keys made of Mode.JNeighbor.id and the object's id joined by "#". Separately, it groups the
 * incoming supports in Mode.abs_me.supports by sender, and AddSupports must run before
 * GetSupports, RemoveBombSupports or CO_DisplaySupport can see any of them. CO_DisplaySupport
 * waits, checks that the basecamp is unchanged, then passes each sender's list to
 * DisplaySupportTooltip. That method turns bomb entries into one attack sign through
 * PrepareBombing and places a tooltip from the first entry left. The __Update methods apply
 * received JSON to the player's existing units, buildings and invasion buildings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Helper {
    public static class Support {
        /// <summary>
        /// Keys look like "n7#12" for neighbor "n7" and unit 12; Add does not check for duplicates,
        /// so a key can appear more than once.
        /// </summary>
        static List<string> SupportedUnits = new List<string>();
        static List<string> SupportedBuildings = new List<string>();
        static List<string> SupportedInvasions = new List<string>();

        /// <summary>
        /// Maps a sender to its supports, in the order Mode.abs_me.supports.Values enumerated them.
        /// </summary>
        static Dictionary<string, List<JsonNeighborSupport>> mSupportDict = new Dictionary<string, List<JsonNeighborSupport>>();

        public static void AddSupported(UnitControl _h) {
            // Mode.JNeighbor is read without a null check here, so a neighbor must be selected
            // before calling any AddSupported overload.
            string key = Mode.JNeighbor.id + "#" + _h.unit.unitID;
            SupportedUnits.Add(key);
        }

        public static void AddSupported(BuildingControl _c) {
            string key = Mode.JNeighbor.id + "#" + _c.building_.jvalue_.id;
            SupportedBuildings.Add(key);
        }

        public static void AddSupported(JsonInvasion _ji) {
            string key = Mode.JNeighbor.id + "#" + _ji.id;
            SupportedInvasions.Add(key);
        }

        public static void RemoveSupported(UnitControl _h) {
            string key = Mode.JNeighbor.id + "#" + _h.unit.unitID;
            // List.Remove drops only the first match, so a key added twice is still found by
            // AlreadySupported after one removal.
            if (SupportedUnits.Contains(key))
                SupportedUnits.Remove(key);
        }

        public static bool AlreadySupported(UnitControl _h) {
            // With no neighbor selected, every AlreadySupported overload returns true, so callers
            // treat the object as already supported.
            if (Mode.JNeighbor != null) {
                string key = Mode.JNeighbor.id + "#" + _h.unit.unitID;
                return Support.Exists(SupportedUnits, key);
            }
            return true;
        }

        public static bool AlreadySupported(JsonUnit _ju) {
            if (Mode.JNeighbor != null) {
                string key = Mode.JNeighbor.id + "#" + _ju.id;
                return Support.Exists(SupportedUnits, key);
            }
            return true;
        }

        public static bool AlreadySupported(BuildingControl _c) {
            if (Mode.JNeighbor != null) {
                string key = Mode.JNeighbor.id + "#" + _c.building_.jvalue_.id;
                return Support.Exists(SupportedBuildings, key);
            }
            return true;
        }

        public static bool AlreadySupported(JsonInvasion _ji) {
            if (Mode.JNeighbor != null) {
                string key = Mode.JNeighbor.id + "#" + _ji.id;
                return Support.Exists(SupportedInvasions, key);
            }
            return true;
        }

        /// <summary>
        /// Linear scan by string equality; it gives the same result as List.Contains.
        /// </summary>
        public static bool Exists(List<string> _list, string _key) {
            foreach (var str in _list) {
                if (str == _key)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Groups the current supports by sender, in place of what an earlier call grouped.
        /// </summary>
        public static void AddSupports() {
            // Clearing first means a sender absent from the current supports no longer has a
            // group.
            mSupportDict.Clear();
            foreach (var j in Mode.abs_me.supports.Values) {
                if (mSupportDict.ContainsKey(j.sender)) {
                    List<JsonNeighborSupport> list = mSupportDict[j.sender];
                    list.Add(j);
                }
                else {
                    List<JsonNeighborSupport> list = new List<JsonNeighborSupport>();
                    list.Add(j);
                    mSupportDict.Add(j.sender, list);
                }
            }
        }

        public static void RemoveSupports(string sender) {
            // Drops the sender's whole group; an unknown sender is a no-op.
            mSupportDict.Remove(sender);
        }

        public static void RemoveBombSupports(string sender) {
            List<JsonNeighborSupport> supports;

            if (mSupportDict.TryGetValue(sender, out supports)) {
                // Matches are gathered first because removing from the list inside its own foreach
                // would break the enumerator.
                List<JsonNeighborSupport> es = new List<JsonNeighborSupport>();
                foreach (var support in supports) {
                    // "bomb-building" and "bomb-unit" match the prefix test, and "quick-bomb"
                    // matches the "-bomb" test; removal edits the list stored in the dictionary,
                    // so earlier GetSupports results see it too.
                    if (support.category.StartsWith("bomb") || support.category.IndexOf("-bomb") >= 0)
                        es.Add(support);
                }
                foreach (var support in es) {
                    supports.Remove(support);
                }
            }
        }

        public static List<JsonNeighborSupport> GetSupports(string sender) {
            if (mSupportDict.ContainsKey(sender))
                return mSupportDict[sender];
            // An unknown sender yields null, not an empty list.
            return null;
        }

        public static IEnumerator CO_DisplaySupport(int basecampIndex) {
            yield return new WaitForSeconds(2f);
            // If the basecamp changed during the two-second wait, nothing is displayed.
            if (!Net.IsSameBasecamp(basecampIndex))
                yield break;

            // An exception from one sender's tooltip ends the loop for all remaining senders; it
            // is logged only when logging is enabled.
            try {
                foreach (var supprots in mSupportDict.Values) {
                    DisplaySupportTooltip(supprots);
                }
            }
            catch (Exception e) {
                if (DebugHelper.enableLog) Debug.LogWarning(e);
            }
        }

        /// <summary>
        /// Returns the supports that are not one of the three bomb categories, and turns the bomb
        /// ones into a single NeighborAttack whose ids and positions are sent to
        /// Util.CreateAttackSign.
        /// </summary>
        static List<JsonNeighborSupport> PrepareBombing(List<JsonNeighborSupport> _supports) {
            List<JsonNeighborSupport> list = new List<JsonNeighborSupport>();
            NeighborAttack neighborAttack = null;
            foreach (var support in _supports) {
                Vector3 position = Vector3.zero;
                GameObject go = null;
                // Number of attack positions this support adds; only "quick-bomb" can raise it,
                // from args.
                var count = 1;
                if ("bomb-building" == support.category) {
                    if (!string.IsNullOrEmpty(support.target)) {
                        go = TagUtil.FindBuilding(int.Parse(support.target));
                    }
                }
                else if ("quick-bomb" == support.category) {
                    go = Util.GetHeadquarter();
                    // Args of "3" add three positions at the headquarters; unparsable args leave
                    // count at 1.
                    if (!string.IsNullOrEmpty(support.args))
                        try { count = int.Parse(support.args); }
                        catch (Exception) { }
                }
                else if ("bomb-unit" == support.category) {
                    go = TagUtil.FindUnit(int.Parse(support.target));
                }
                else {
                    // Other categories pass through unchanged, and since go stays null they never
                    // reach the attack below.
                    list.Add(support);
                }

                var isAdd = false;
                if (go != null) {
                    isAdd = true;
                    position = go.transform.position;
                }
                else if ("bomb-building" == support.category) {
                    isAdd = true;
                    position = Vector3.zero;
                    try { position = new Vector3(support.x, support.y, 0); }
                    catch (Exception e) {
                        if (DebugHelper.enableLog)
                            Debug.LogWarning(e.ToString());
                    }
                }

                if (isAdd) {
                    // One NeighborAttack collects every bomb support; friendID is overwritten each
                    // time, so the last sender wins, which is harmless when the list comes from
                    // one sender's group.
                    if (neighborAttack == null)
                        neighborAttack = new NeighborAttack();

                    neighborAttack.friendID = support.sender;
                    neighborAttack.idList.Add(support.id);
                    // Each support adds one id but count positions, so idList and posList can
                    // differ in length.
                    for (var jIdx = 0; jIdx < count; jIdx++)
                        neighborAttack.posList.Add(new Vector2(position.x, position.y));
                }
            }

            // No sign is created unless at least one bomb support was added.
            if (neighborAttack != null) {
                Util.CreateAttackSign(neighborAttack);
            }

            return list;
        }

        public static void DisplaySupportTooltip(List<JsonNeighborSupport> _supports) {
            if (WarcloudApp.BC == null) {
                return;
            }

            // Nothing is shown when the main script exists but is not in basecamp mode.
            if (WarcloudApp.Main != null && WarcloudApp.Main.Script != null && WarcloudApp.Main.Script.isBasecamp == false)
                return;

            if (_supports.Count == 0)
                return;

            // Keep the first entry before filtering for logging. The tooltip's sender and category
            // come from the first entry left after PrepareBombing.
            var s0 = _supports[0];
            if (DebugHelper.enableLog) Debug.Log(s0.sender);

            // The parameter is replaced by the filtered copy; the list stored in mSupportDict is
            // not changed.
            _supports = PrepareBombing(_supports);
            if (_supports.Count == 0)
                return;
            s0 = _supports[0];

            var helpT = UI.TooltipHelper.HelpNeighborSupport.Alloc();
            // SetInfo receives every remaining support, but only the first entry's category and
            // target decide where the tooltip is shown.
            helpT.SetInfo(s0.sender, _supports);

            if ("help-building" == s0.category || "accelerate-building" == s0.category) {
                // The target must parse as an int building id, or int.Parse throws into
                // CO_DisplaySupport's catch.
                GameObject obj = TagUtil.FindBuilding(int.Parse(s0.target));
                if (null != obj) {
                    BuildingControl bc = Util.GetBuildingControl(obj);
                    helpT.Show(bc);
                    bc.AttachSupportFX();
                }
                else if (DebugHelper.enableLog)
                    Debug.LogWarning("Not Exist TargetObject: " + s0.target + ", sender=" + s0.sender);
            }
            else if ("help-unit" == s0.category || "heal-unit" == s0.category) {
                GameObject obj = TagUtil.FindUnit(int.Parse(s0.target));
                if (null != obj) {
                    UnitControl uc = Util.GetUnitControl(obj);
                    helpT.Show(uc);
                }
                else if (DebugHelper.enableLog)
                    Debug.LogWarning("Not Exist TargetObject: " + s0.target + ", sender=" + s0.sender);
            }
            else if ("air-supply" == s0.category) {
                // Air supply is shown at the support's stored coordinates rather than at an
                // object.
                Vector3 pos = new Vector3(s0.x, s0.y, 0);
                helpT.Show(pos);
            }
            else if ("quick-supply" == s0.category) {
                var go = Util.GetHeadquarter();
                if (go != null) {
                    // Uses the headquarters' local position, whereas quick bombs in PrepareBombing
                    // use its world position.
                    var origin = go.transform.localPosition;
                    Vector3 pos = new Vector3(origin.x, origin.y, 0);
                    helpT.Show(pos);
                }
            }
            else if ("help-invasion" == s0.category) {
                // Invasion targets are looked up by their string id, with no int parse.
                GameObject obj = TagUtil.FindPVPObject(s0.target);
                if (null != obj) {
                    BuildingControl bc = Util.GetBuildingControl(obj);
                    helpT.Show(bc);
                    bc.AttachSupportFX();
                }
                else if (DebugHelper.enableLog)
                    Debug.LogWarning("Not Exist TargetPVPObject: " + s0.target + ", sender=" + s0.sender);
            }
            else if (DebugHelper.enableLog) {
                Debug.LogWarning("Unknown Category: " + s0.category);
            }
        }

        public static void __UpdateGameUnit(JsonUnit _ju) {
            // Updates only units the player already has; unknown ids are ignored.
            Unit u = Mode.Player.Units.GetByID(_ju.id);
            if (u != null) {
                u.Update(_ju);
            }
        }

        public static void __UpdateGameBuilding(JsonBuilding _jb) {
            Building b = Mode.Player.Buildings.LDict.Get(_jb.id);
            if (b != null) {
                b.Update(_jb);
            }
        }

        public static void __UpdateInvasion(JsonInvasion _ji) {
            // The "us" nationality selects which invasion building variant
            // Util.GetInvasionBuilding builds.
            bool isUS = _ji.nationality == "us";

            JsonBuilding jb = Util.GetInvasionBuilding(isUS, _ji);

            GameObject obj = TagUtil.FindPVPObject(_ji.id);
            if (obj != null) {
                BuildingControl bc = Util.GetBuildingControl(obj);
                if (bc != null) {
                    BuildingType bt = BuildingTypes.Instance.LDict.Get(jb.building_type);
                    if (bt != null) {
                        // The new building keeps the map position of the control it replaces.
                        jb.x = bc.building_.jvalue_.x;
                        jb.y = bc.building_.jvalue_.y;

                        // The old entry is removed first so that Add can register the same id
                        // again with the new data.
                        if (Mode.Player.Buildings.LDict.Exist(jb.id))
                            Mode.Player.Buildings.LDict.Remove(jb.id);
                        // The control is pointed at the new Building before its sprite is
                        // refreshed and the invasion tooltip is shown.
                        bc.building_ = Mode.Player.Buildings.Add(jb, bt, bc.gameObject);

                        bc.ChangeBuildingSprite();
                        bc.ShowInvadeTooltip(_ji);
                    }
                }
            }
        }
    }
}
