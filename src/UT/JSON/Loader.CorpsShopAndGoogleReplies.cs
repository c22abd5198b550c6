/*
 * Turns a Hashtable of decoded JSON into typed reply objects, with one static Parse overload per
 * reply type, picked by the type of the out argument. Every overload follows one pattern: a null
 * table gives a null result; otherwise a new object is created and each key it reads is copied
 * into the like-named field. Nested objects go to the overload for that field's type, arrays are
 * cast to object[] and filled element by element into a new typed array, and scalars are cast or
 * parsed from their text. The Google payload and season overloads here are in turn called by the
 * replies that hold them.
 */
using System;
using System.Collections;
using UT.JSON;

namespace UT.JSON
{
	public partial class Loader
	{
	/// <summary>
	/// Reads corps, force and events; each key is handled independently, so a reply may carry any
	/// subset of them.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out UpdateCorpsDefenseList.Response			obj )
	{
		// An out parameter must be set on every path, so a null table produces a null reply rather
		// than an empty one, and callers have to test for null.
		if( _h == null ) { obj = null; return; }
		// Creating the reply first lets its fields be passed directly as out arguments to the
		// nested overloads below.
		obj = new UpdateCorpsDefenseList.Response();
		// The Hashtable indexer returns null both for an absent key and for a key stored with a
		// null value, so both cases leave corps null.
		if( _h[ "corps" ] == null ) { obj.corps = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "corps" ], out obj.corps ); }

		if( _h[ "force" ] == null ) { obj.force = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "force" ], out obj.force ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			// The cast requires the value to be an object[]; a value of any other type, including
			// other list types, throws InvalidCastException and aborts the whole parse.
			System.Object[] array = (System.Object[])_h[ "events" ];
			// The target array is sized from the source, so an empty JSON array gives a
			// zero-length array rather than null, keeping absent and empty distinguishable.
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				// Each element is cast to Hashtable before the element overload runs; a null
				// element passes the cast and reaches that overload as null, while an element of
				// another type throws InvalidCastException.
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	/// <summary>
	/// Parses two ranking lists and events; corps_top and corps_around use the same element
	/// overload but are read independently, so one can be null while the other is filled.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out GetCorpsLeaderboard.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new GetCorpsLeaderboard.Response();
		if( _h[ "corps_top" ] == null ) { obj.corps_top = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "corps_top" ];
			obj.corps_top = new JsonCorpsRanking[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.corps_top[ i ] ); }
		}

		if( _h[ "corps_around" ] == null ) { obj.corps_around = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "corps_around" ];
			obj.corps_around = new JsonCorpsRanking[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.corps_around[ i ] ); }
		}

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	/// <summary>
	/// Reads the sales list and events with the same array pattern as the replies above.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out GetSales.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new GetSales.Response();
		if( _h[ "sales" ] == null ) { obj.sales = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "sales" ];
			obj.sales = new JsonSales[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.sales[ i ] ); }
		}

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	/// <summary>
	/// Attend carries force, reward and events; each is optional in the table.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out Attend.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new Attend.Response();
		if( _h[ "force" ] == null ) { obj.force = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "force" ], out obj.force ); }

		if( _h[ "reward" ] == null ) { obj.reward = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "reward" ], out obj.reward ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	/// <summary>
	/// The search result uses the ranking element type shared with the leaderboard and recommend
	/// replies, so a change to that element overload affects all three.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out SearchCorps.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new SearchCorps.Response();
		if( _h[ "corps_result" ] == null ) { obj.corps_result = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "corps_result" ];
			obj.corps_result = new JsonCorpsRanking[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.corps_result[ i ] ); }
		}

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	public static void	Parse( System.Collections.Hashtable _h, out SetCorpsDescription.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new SetCorpsDescription.Response();
		if( _h[ "corps" ] == null ) { obj.corps = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "corps" ], out obj.corps ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	/// <summary>
	/// Reads the apprequest object and events; apprequest goes to its own nested overload.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out PromotionCode.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new PromotionCode.Response();
		if( _h[ "apprequest" ] == null ) { obj.apprequest = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "apprequest" ], out obj.apprequest ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	/// <summary>
	/// Reads the same two lists as SearchCorps, plus a numeric offset read after them.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out RecommendCorps.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new RecommendCorps.Response();
		if( _h[ "corps_result" ] == null ) { obj.corps_result = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "corps_result" ];
			obj.corps_result = new JsonCorpsRanking[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.corps_result[ i ] ); }
		}

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
		// The value is turned to text and parsed as int, so both a boxed number and a string work:
		// 20 or "20" gives 20, while a fractional value such as 20.5 throws FormatException; a
		// missing key gives 0.
		obj.offset = _h[ "offset" ]==null?0:int.Parse( _h[ "offset" ].ToString() );
	}
	/// <summary>
	/// Flat object of string fields with no nested parsing; the three Google replies below all
	/// delegate their google_payload to it.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out JsonGooglePayload							obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new JsonGooglePayload();
		// Each field is a direct string cast, so a missing key gives null, but a non-string value
		// such as a boxed number throws InvalidCastException rather than being converted.
		obj.id                  = _h[ "id"                  ]==null?null :(System.String)_h[ "id"                  ];
		obj.payload             = _h[ "payload"             ]==null?null :(System.String)_h[ "payload"             ];
		obj.user_id             = _h[ "user_id"             ]==null?null :(System.String)_h[ "user_id"             ];
		obj.order_id            = _h[ "order_id"            ]==null?null :(System.String)_h[ "order_id"            ];
		obj.product             = _h[ "product"             ]==null?null :(System.String)_h[ "product"             ];
		obj.status              = _h[ "status"              ]==null?null :(System.String)_h[ "status"              ];
		obj.data                = _h[ "data"                ]==null?null :(System.String)_h[ "data"                ];
	}
	/// <summary>
	/// Only google_payload is read here; unlike most replies, there is no events list.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out RequestGooglePayload.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new RequestGooglePayload.Response();
		if( _h[ "google_payload" ] == null ) { obj.google_payload = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "google_payload" ], out obj.google_payload ); }
	}
	public static void	Parse( System.Collections.Hashtable _h, out ConfirmGoogleOrder.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new ConfirmGoogleOrder.Response();
		if( _h[ "google_payload" ] == null ) { obj.google_payload = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "google_payload" ], out obj.google_payload ); }
	}
	public static void	Parse( System.Collections.Hashtable _h, out CancelGooglePayload.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new CancelGooglePayload.Response();
		if( _h[ "google_payload" ] == null ) { obj.google_payload = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "google_payload" ], out obj.google_payload ); }
	}
	/// <summary>
	/// Reads account, force, an orders list and events, each optional.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out PurchaseGoogle.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new PurchaseGoogle.Response();
		if( _h[ "account" ] == null ) { obj.account = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "account" ], out obj.account ); }

		if( _h[ "force" ] == null ) { obj.force = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "force" ], out obj.force ); }

		if( _h[ "orders" ] == null ) { obj.orders = null; }
		else {
			// Orders are cast the same way as events, so they too must arrive as an object[] of
			// Hashtable elements.
			System.Object[] array = (System.Object[])_h[ "orders" ];
			obj.orders = new JsonOrder[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.orders[ i ] ); }
		}

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	/// <summary>
	/// Seasons are parsed through the Season overload just below, which reads scalars only.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out GetCorpsSeasons.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new GetCorpsSeasons.Response();
		if( _h[ "seasons" ] == null ) { obj.seasons = null; }
		else {
			// This reply carries no events list, unlike most replies here.
			System.Object[] array = (System.Object[])_h[ "seasons" ];
			obj.seasons = new GetCorpsSeasons.Season[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.seasons[ i ] ); }
		}
	}
	/// <summary>
	/// Reads strings directly and converts order and current from their text, so both boxed values
	/// and quoted strings are accepted.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out GetCorpsSeasons.Season							obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new GetCorpsSeasons.Season();
		obj.id                  = _h[ "id"                  ]==null?null :(System.String)_h[ "id"                  ];
		obj.name                = _h[ "name"                ]==null?null :(System.String)_h[ "name"                ];
		// A missing order becomes 0, which cannot be told apart from an explicit 0; a value like
		// "3" gives 3, while "3.0" throws FormatException.
		obj.order               = _h[ "order"               ]==null?    0:System.Int32.Parse(_h[ "order"               ].ToString());
		obj.start_date          = _h[ "start_date"          ]==null?null :(System.String)_h[ "start_date"          ];
		obj.end_date            = _h[ "end_date"            ]==null?null :(System.String)_h[ "end_date"            ];
		// Boolean.Parse accepts "true" or "false" in any letter case, so a boxed true (text
		// "True") parses, while "1" or "yes" throws FormatException; a missing key gives false.
		obj.current             = _h[ "current"             ]==null?false:System.Boolean.Parse(_h[ "current"             ].ToString());
	}
	/// <summary>
	/// The send and get chat replies read the same chats and events keys into JsonChatObj arrays.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out SendCorpsChat.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new SendCorpsChat.Response();
		if( _h[ "chats" ] == null ) { obj.chats = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "chats" ];
			obj.chats = new JsonChatObj[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.chats[ i ] ); }
		}

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	public static void	Parse( System.Collections.Hashtable _h, out GetCorpsChat.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new GetCorpsChat.Response();
		if( _h[ "chats" ] == null ) { obj.chats = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "chats" ];
			obj.chats = new JsonChatObj[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.chats[ i ] ); }
		}

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	/// <summary>
	/// Reads the same corps, force and events keys as UpdateCorpsDefenseList, with identical
	/// handling.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out RenameCorps.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new RenameCorps.Response();
		if( _h[ "corps" ] == null ) { obj.corps = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "corps" ], out obj.corps ); }

		if( _h[ "force" ] == null ) { obj.force = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "force" ], out obj.force ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	/// <summary>
	/// Reads corps, force, events and building; building is read last, but since the keys are
	/// independent, the order does not change the result.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out ChargeCorpsTactic.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new ChargeCorpsTactic.Response();
		if( _h[ "corps" ] == null ) { obj.corps = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "corps" ], out obj.corps ); }

		if( _h[ "force" ] == null ) { obj.force = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "force" ], out obj.force ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}

		if( _h[ "building" ] == null ) { obj.building = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "building" ], out obj.building ); }
	}
	/// <summary>
	/// sw_season is a single nested object, not a list.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out GetSecretWeaponSeason.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new GetSecretWeaponSeason.Response();
		if( _h[ "sw_season" ] == null ) { obj.sw_season = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "sw_season" ], out obj.sw_season ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	/// <summary>
	/// Reads force, combat and events; combat goes to its own nested overload and stays null when
	/// absent.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out ResetCombatCount.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new ResetCombatCount.Response();
		if( _h[ "force" ] == null ) { obj.force = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "force" ], out obj.force ); }

		if( _h[ "combat" ] == null ) { obj.combat = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "combat" ], out obj.combat ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}
	/// <summary>
	/// The medal shop get and reset replies read the same account, force and events keys with
	/// identical handling.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out MedalShopGet.Response						obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new MedalShopGet.Response();
		if( _h[ "account" ] == null ) { obj.account = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "account" ], out obj.account ); }

		if( _h[ "force" ] == null ) { obj.force = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "force" ], out obj.force ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[i], out obj.events[i]); }
		}
	}
	public static void	Parse( System.Collections.Hashtable _h, out MedalShopReset.Response						obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new MedalShopReset.Response();
		if( _h[ "account" ] == null ) { obj.account = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "account" ], out obj.account ); }

		if( _h[ "force" ] == null ) { obj.force = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "force" ], out obj.force ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[i], out obj.events[i]); }
		}
	}
	/// <summary>
	/// Exchange reads only force and events; no account key is read, even if present.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out MedalExchange.Response						obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new MedalExchange.Response();
		if( _h[ "force" ] == null ) { obj.force = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "force" ], out obj.force ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[i], out obj.events[i]); }
		}
	}
	/// <summary>
	/// The ad reward reply reads account, force and events with the same optional handling.
	/// </summary>
	public static void	Parse( System.Collections.Hashtable _h, out ShowAdReward.Response			obj )
	{
		if( _h == null ) { obj = null; return; }
		obj = new ShowAdReward.Response();
		if( _h[ "account" ] == null ) { obj.account = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "account" ], out obj.account ); }

		if( _h[ "force" ] == null ) { obj.force = null; }
		else { Parse( (System.Collections.Hashtable)_h[ "force" ], out obj.force ); }

		if( _h[ "events" ] == null ) { obj.events = null; }
		else {
			System.Object[] array = (System.Object[])_h[ "events" ];
			obj.events = new JsonEvent[ array.Length ];
			for( int i = 0; i < array.Length; ++i ) {
				Parse((System.Collections.Hashtable)array[ i ], out obj.events[ i ] ); }
		}
	}

	}
}
