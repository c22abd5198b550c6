/*
 * Turns JSON that has already been decoded into Hashtable objects and object arrays into typed
 * response objects for unit, achievement, reward, request, support, build-item, combat and
 * building actions. Each Parse overload takes one table and fills an out parameter. For each
 * nested object or array it calls Parse again, and the compiler picks the overload from the type
 * of the out target, so one call builds a whole response tree depth-first. A null table gives a
 * null result, and a key that is missing or holds null leaves its field null. Values are cast
 * without checks, so a value of the wrong shape stops the walk with an exception.
 */
using UnityEngine;
using System.Collections;

namespace UT.JSON
{
public partial class Loader
{

    /// <summary>
    /// This overload sets the pattern that the later ones repeat. It handles the keys force, unit,
    /// item and events; keys it does not name are ignored, and fields are read in a fixed order
    /// that none of them depends on.
    /// </summary>
    public static void Parse( Hashtable _h, out HealUnit.Response obj )
    {
        // This null check is the only guard on the table itself. Because obj is an out parameter,
        // C# requires it to be assigned on every path, so the early return sets it to null
        // explicitly.
        if( _h == null )
        {
            obj = null;
            return;
        }

        // obj is assigned before any key is read. An out parameter writes straight into the
        // caller's variable, so if a later cast throws, a caller that catches the exception still
        // holds this partly filled object: the fields read before the failure are set and the rest
        // are untouched.
        obj = new HealUnit.Response();
        {
            // Hashtable's indexer returns null for a missing key, so an absent "force" and an
            // explicit null both take the first branch. Any other value must be a Hashtable, or
            // the cast throws InvalidCastException. Passing obj.force by out only compiles while
            // force is a field, not a property.
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            // Same rule as force: the nested table is handed to the overload whose out type
            // matches obj.unit.
            if( _h[ "unit" ] == null ) obj.unit = null; else Parse( (Hashtable)_h[ "unit" ], out obj.unit );
        }
        {
            if( _h[ "item" ] == null ) obj.item = null; else Parse( (Hashtable)_h[ "item" ], out obj.item );
        }
        {
            // Arrays keep two cases apart: a missing or null key leaves events null, and an empty
            // JSON array gives a zero-length array. Callers can therefore tell an absent list from
            // an empty one.
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                // The value must be a plain object[]. Any other collection type, such as a List,
                // fails this cast.
                var _a = (object[])_h[ "events" ];
                // The target array is sized exactly to the input. For example, three entries give
                // a JsonEvent[3], filled at indices 0, 1 and 2 by the loop.
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    // Each element is cast to Hashtable. A null element passes the cast and is
                    // handed on as null, while a non-table element such as a string or number
                    // throws. The out argument writes the parsed event directly into its slot in
                    // the array.
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Handles the bulk form of the heal response. It reads a units array instead of a single unit,
    /// and otherwise uses the same force, item and events handling as the single-unit overload.
    /// </summary>
    public static void Parse( Hashtable _h, out BulkHealUnit.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new BulkHealUnit.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            // The units array follows the same rules as events: a missing key gives null, [] gives
            // a zero-length JsonUnit array, and each element must be a table or null.
            if( _h[ "units" ] == null ) obj.units = null; else
            {
                var _a = (object[])_h[ "units" ];
                obj.units = new JsonUnit[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.units[ i ] );
                }
            }
        }
        {
            if( _h[ "item" ] == null ) obj.item = null; else Parse( (Hashtable)_h[ "item" ], out obj.item );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads only force, unit and events. A rename response has no item key, so any item in the
    /// table is ignored.
    /// </summary>
    public static void Parse( Hashtable _h, out RenameUnit.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new RenameUnit.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "unit" ] == null ) obj.unit = null; else Parse( (Hashtable)_h[ "unit" ], out obj.unit );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads the same three keys as the rename overload, force, unit and events, but fills a
    /// RescueUnit.Response.
    /// </summary>
    public static void Parse( Hashtable _h, out RescueUnit.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new RescueUnit.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "unit" ] == null ) obj.unit = null; else Parse( (Hashtable)_h[ "unit" ], out obj.unit );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, unit and events, the same key set as rescue and rename.
    /// </summary>
    public static void Parse( Hashtable _h, out ReviveUnit.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new ReviveUnit.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "unit" ] == null ) obj.unit = null; else Parse( (Hashtable)_h[ "unit" ], out obj.unit );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads only unit and events. This overload never reads force, so a "force" value in the table
    /// is dropped.
    /// </summary>
    public static void Parse( Hashtable _h, out PlaceUnit.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new PlaceUnit.Response();
        {
            if( _h[ "unit" ] == null ) obj.unit = null; else Parse( (Hashtable)_h[ "unit" ], out obj.unit );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, unit and events like the other unit actions, plus a reward object.
    /// </summary>
    public static void Parse( Hashtable _h, out MoveUnit.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new MoveUnit.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "unit" ] == null ) obj.unit = null; else Parse( (Hashtable)_h[ "unit" ], out obj.unit );
        }
        {
            // A reward is parsed the same way as force or unit. A missing reward leaves the field
            // null, not an empty reward.
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, achievement and events. The achievement value is a single nested table, not an
    /// array.
    /// </summary>
    public static void Parse( Hashtable _h, out CheckAchievement.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new CheckAchievement.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "achievement" ] == null ) obj.achievement = null; else Parse( (Hashtable)_h[ "achievement" ], out obj.achievement );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, reward and events only; no unit or achievement is read.
    /// </summary>
    public static void Parse( Hashtable _h, out RewardAchievement.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new RewardAchievement.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads the same three keys as the achievement-reward overload, but the result is a distinct
    /// RewardGameEvent.Response type.
    /// </summary>
    public static void Parse( Hashtable _h, out RewardGameEvent.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new RewardGameEvent.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads the most keys of any overload here: account, force, neighbors, events, reward and
    /// apprequests. Each key is handled on its own, so the order in which they are read affects
    /// nothing except which fields are already set if a cast throws.
    /// </summary>
    public static void Parse( Hashtable _h, out SendRequest.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new SendRequest.Response();
        {
            // An account is read as a single nested table with the same null handling as force.
            if( _h[ "account" ] == null ) obj.account = null; else Parse( (Hashtable)_h[ "account" ], out obj.account );
        }
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            // Neighbors form an array of tables, each parsed into a JsonNeighbor. A missing key
            // gives null, and an empty array gives a zero-length array.
            if( _h[ "neighbors" ] == null ) obj.neighbors = null; else
            {
                var _a = (object[])_h[ "neighbors" ];
                obj.neighbors = new JsonNeighbor[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.neighbors[ i ] );
                }
            }
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            // The app requests come from the key spelled "apprequests". Each element becomes a
            // JsonAppRequest under the same per-element cast rules as events.
            if( _h[ "apprequests" ] == null ) obj.apprequests = null; else
            {
                var _a = (object[])_h[ "apprequests" ];
                obj.apprequests = new JsonAppRequest[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.apprequests[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, events and a neighbors array. An accept response reads no reward, account or
    /// apprequests keys.
    /// </summary>
    public static void Parse( Hashtable _h, out AcceptRequest.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new AcceptRequest.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
        {
            // This neighbors list is parsed exactly as in the send-request overload, one
            // JsonNeighbor per table element.
            if( _h[ "neighbors" ] == null ) obj.neighbors = null; else
            {
                var _a = (object[])_h[ "neighbors" ];
                obj.neighbors = new JsonNeighbor[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.neighbors[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, a single neighbor object, reward and events. Here neighbor is one table, unlike
    /// the neighbors array of the request overloads.
    /// </summary>
    public static void Parse( Hashtable _h, out SendSupport.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new SendSupport.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            // A "neighbor" key holding an array instead of a table fails the Hashtable cast with
            // InvalidCastException.
            if( _h[ "neighbor" ] == null ) obj.neighbor = null; else Parse( (Hashtable)_h[ "neighbor" ], out obj.neighbor );
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads the same four keys as the single-support overload, including a single neighbor object
    /// rather than an array.
    /// </summary>
    public static void Parse( Hashtable _h, out BulkSendSupport.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new BulkSendSupport.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "neighbor" ] == null ) obj.neighbor = null; else Parse( (Hashtable)_h[ "neighbor" ], out obj.neighbor );
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Builds one entry of the supports list. This is the only overload in this class that turns
    /// scalar JSON values into typed fields, not just walking nested tables.
    /// </summary>
    public static void Parse( Hashtable _h, out AcceptSupport.SupportResult obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new AcceptSupport.SupportResult();
        // A number is converted by formatting it as text and parsing that text. A value of 7 gives
        // "7" and then 7, and a string "42" gives 42. A missing key gives 0, so a missing id and
        // an id of 0 look the same. A fractional value such as 2.5 formats as "2.5" and throws
        // FormatException, and a value outside the int range throws OverflowException.
        obj.id = _h[ "id" ] != null ? int.Parse( _h[ "id" ].ToString() ) : 0;
        // target is copied through as a raw object without conversion or checks, so it keeps
        // whatever type the decoder produced, whether string, number or table. The null test gives
        // the same result as a plain assignment.
        obj.target = _h[ "target" ] != null ? _h[ "target" ] : null;
        {
            // The reward is nested inside each support entry, so every entry can carry its own
            // reward or null.
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        // count follows the same text-and-parse rule as id, and a missing count also becomes 0.
        obj.count = _h[ "count" ] != null ? int.Parse( _h[ "count" ].ToString() ) : 0;
    }

    /// <summary>
    /// Reads force, a supports array and events. Each support entry goes through the SupportResult
    /// overload above, so a bad id or count in any entry stops the whole response.
    /// </summary>
    public static void Parse( Hashtable _h, out AcceptSupport.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new AcceptSupport.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "supports" ] == null ) obj.supports = null; else
            {
                var _a = (object[])_h[ "supports" ];
                // The element type is AcceptSupport.SupportResult, so the overload chosen for each
                // element is the one that reads id, target, reward and count.
                obj.supports = new AcceptSupport.SupportResult[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.supports[ i ] );
                }
            }
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, building, reward, an items array and events, in that order.
    /// </summary>
    public static void Parse( Hashtable _h, out StartBuildItem.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new StartBuildItem.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "building" ] == null ) obj.building = null; else Parse( (Hashtable)_h[ "building" ], out obj.building );
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            // Items are parsed into JsonGameItem elements. An empty array stays an empty array,
            // separate from a missing key.
            if( _h[ "items" ] == null ) obj.items = null; else
            {
                var _a = (object[])_h[ "items" ];
                obj.items = new JsonGameItem[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.items[ i ] );
                }
            }
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads exactly the same keys as the start-build overload, but fills a
    /// CancelBuildItem.Response.
    /// </summary>
    public static void Parse( Hashtable _h, out CancelBuildItem.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new CancelBuildItem.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "building" ] == null ) obj.building = null; else Parse( (Hashtable)_h[ "building" ], out obj.building );
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            if( _h[ "items" ] == null ) obj.items = null; else
            {
                var _a = (object[])_h[ "items" ];
                obj.items = new JsonGameItem[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.items[ i ] );
                }
            }
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads the same five keys as the start and cancel build-item overloads: force, building,
    /// reward, items and events.
    /// </summary>
    public static void Parse( Hashtable _h, out FinishBuildItem.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new FinishBuildItem.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "building" ] == null ) obj.building = null; else Parse( (Hashtable)_h[ "building" ], out obj.building );
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            if( _h[ "items" ] == null ) obj.items = null; else
            {
                var _a = (object[])_h[ "items" ];
                obj.items = new JsonGameItem[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.items[ i ] );
                }
            }
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, combat, units, reward, events and rating. rating is read last, so if an earlier
    /// cast throws, it stays unset on the partly built object.
    /// </summary>
    public static void Parse( Hashtable _h, out StartCombat.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new StartCombat.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            // A combat value is a single nested table, handled by the overload whose out type
            // matches obj.combat.
            if( _h[ "combat" ] == null ) obj.combat = null; else Parse( (Hashtable)_h[ "combat" ], out obj.combat );
        }
        {
            if( _h[ "units" ] == null ) obj.units = null; else
            {
                var _a = (object[])_h[ "units" ];
                obj.units = new JsonUnit[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.units[ i ] );
                }
            }
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
        {
            // This key is "rating"; the combat-completion overload reads a separate key named
            // "ranking".
            if( _h[ "rating" ] == null ) obj.rating = null; else Parse( (Hashtable)_h[ "rating" ], out obj.rating );
        }
    }

    /// <summary>
    /// Reads force, combat, a logs array and events. A join response reads no units or reward.
    /// </summary>
    public static void Parse( Hashtable _h, out JoinCombat.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new JoinCombat.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "combat" ] == null ) obj.combat = null; else Parse( (Hashtable)_h[ "combat" ], out obj.combat );
        }
        {
            // Each log entry must be a table and becomes a JsonCombatLog under the same
            // per-element rules as events.
            if( _h[ "logs" ] == null ) obj.logs = null; else
            {
                var _a = (object[])_h[ "logs" ];
                obj.logs = new JsonCombatLog[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.logs[ i ] );
                }
            }
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, combat, a units array and events. No reward is read on retreat.
    /// </summary>
    public static void Parse( Hashtable _h, out RetreatCombat.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new RetreatCombat.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "combat" ] == null ) obj.combat = null; else Parse( (Hashtable)_h[ "combat" ], out obj.combat );
        }
        {
            if( _h[ "units" ] == null ) obj.units = null; else
            {
                var _a = (object[])_h[ "units" ];
                obj.units = new JsonUnit[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.units[ i ] );
                }
            }
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads the same four keys as the retreat overload, force, combat, units and events, into a
    /// ResetCombat.Response.
    /// </summary>
    public static void Parse( Hashtable _h, out ResetCombat.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new ResetCombat.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "combat" ] == null ) obj.combat = null; else Parse( (Hashtable)_h[ "combat" ], out obj.combat );
        }
        {
            if( _h[ "units" ] == null ) obj.units = null; else
            {
                var _a = (object[])_h[ "units" ];
                obj.units = new JsonUnit[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.units[ i ] );
                }
            }
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads only force, combat and events; a retry response reads no units list.
    /// </summary>
    public static void Parse( Hashtable _h, out RetryCombat.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new RetryCombat.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "combat" ] == null ) obj.combat = null; else Parse( (Hashtable)_h[ "combat" ], out obj.combat );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, combat, units, reward, ranking and events. It is the only combat overload here
    /// that reads both reward and ranking.
    /// </summary>
    public static void Parse( Hashtable _h, out CompleteCombat.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new CompleteCombat.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "combat" ] == null ) obj.combat = null; else Parse( (Hashtable)_h[ "combat" ], out obj.combat );
        }
        {
            if( _h[ "units" ] == null ) obj.units = null; else
            {
                var _a = (object[])_h[ "units" ];
                obj.units = new JsonUnit[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.units[ i ] );
                }
            }
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            // ranking is a single nested table. It is read before events, so a bad events array
            // leaves ranking already set.
            if( _h[ "ranking" ] == null ) obj.ranking = null; else Parse( (Hashtable)_h[ "ranking" ], out obj.ranking );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, combat, a history array, a log string and events.
    /// </summary>
    public static void Parse( Hashtable _h, out StartBattle.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new StartBattle.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "combat" ] == null ) obj.combat = null; else Parse( (Hashtable)_h[ "combat" ], out obj.combat );
        }
        {
            // Each history element becomes a JsonCombatHistory. A missing key gives null, and []
            // gives a zero-length array.
            if( _h[ "history" ] == null ) obj.history = null; else
            {
                var _a = (object[])_h[ "history" ];
                obj.history = new JsonCombatHistory[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.history[ i ] );
                }
            }
        }
        // log is cast directly to string, with no ToString step as for the integer fields. A
        // number or table stored under "log" throws InvalidCastException, and a missing key leaves
        // it null.
        obj.log = _h[ "log" ] != null ? (string)_h[ "log" ] : null;
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, combat and events.
    /// </summary>
    public static void Parse( Hashtable _h, out UseTactic.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new UseTactic.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "combat" ] == null ) obj.combat = null; else Parse( (Hashtable)_h[ "combat" ], out obj.combat );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads force, building, reward and events. Unlike the build-item overloads, it reads no items
    /// array.
    /// </summary>
    public static void Parse( Hashtable _h, out StartConstructBuilding.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new StartConstructBuilding.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "building" ] == null ) obj.building = null; else Parse( (Hashtable)_h[ "building" ], out obj.building );
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }

    /// <summary>
    /// Reads the same four keys as the start-construction overload, force, building, reward and
    /// events, into a FinishConstructBuilding.Response.
    /// </summary>
    public static void Parse( Hashtable _h, out FinishConstructBuilding.Response obj )
    {
        if( _h == null )
        {
            obj = null;
            return;
        }

        obj = new FinishConstructBuilding.Response();
        {
            if( _h[ "force" ] == null ) obj.force = null; else Parse( (Hashtable)_h[ "force" ], out obj.force );
        }
        {
            if( _h[ "building" ] == null ) obj.building = null; else Parse( (Hashtable)_h[ "building" ], out obj.building );
        }
        {
            if( _h[ "reward" ] == null ) obj.reward = null; else Parse( (Hashtable)_h[ "reward" ], out obj.reward );
        }
        {
            if( _h[ "events" ] == null ) obj.events = null; else
            {
                var _a = (object[])_h[ "events" ];
                obj.events = new JsonEvent[ _a.Length ];
                for( int i = 0; i < _a.Length; ++i )
                {
                    Parse( (Hashtable)_a[ i ], out obj.events[ i ] );
                }
            }
        }
    }
}
}
