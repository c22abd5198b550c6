/// <summary>
/// The player's settings on this device, kept by PConf; fields are named as the JSON keys.
/// </summary>
public class JSystemConfig
{
	public string userid;
	public string password;
	public string platform;
	public string language;
	public string version;
	public string company;
	public string guestid;
	public string facebookid;
	public string host_key;
	public float bc_zoom_min;
	public float bc_zoom_max;
	public float bc_zoom_gap;
	public float bc_zoom_val;
	public float bf_zoom_min;
	public float bf_zoom_max;
	public float bf_zoom_gap;
	public float bf_zoom_val;
	public bool music;
	public bool sound;
	public bool env;
	public float volume_music;
	public float volume_sound;
	public float volume_env;
	public bool game_push;
	public bool game_vibrate;
	public bool game_cloud;
	public bool game_weather;
	public string corpsOrder;
}
