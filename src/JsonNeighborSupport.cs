public class JsonNeighborSupport
{
	public int id;
	public string kind;
	public string sender;
	public string category;
	public string target;
	public string args;

	// A support sent to a spot carries it in args as "x y".
	public int x { get { return int.Parse(args.Split(' ')[0]); } }

	public int y { get { return int.Parse(args.Split(' ')[1]); } }
}
