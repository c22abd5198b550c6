// Stands in for the tk2d toolkit: the base of its sprites, which keeps the collection, sprite id, colour and scale. Nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection;
	[SerializeField] protected int _spriteId = 0;
	[SerializeField] protected Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = Vector3.one;

	// Called after the sprite has put a new material on its renderer.
	public System.Action onUpdateMaterial;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set
		{
			collection = value;
			UpdateMaterial();
		}
	}

	public int spriteId
	{
		get { return _spriteId; }
		set
		{
			_spriteId = value;
			UpdateMaterial();
		}
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public int GetSpriteIdByName(string name)
	{
		return collection.GetSpriteIdByName(name);
	}

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		spriteId = newSpriteId;
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		if (collection == null || _spriteId < 0 || _spriteId >= collection.spriteDefinitions.Length)
			return null;
		return collection.spriteDefinitions[_spriteId];
	}

	public void FlipX()
	{
		scale = new Vector3(-_scale.x, _scale.y, _scale.z);
	}

	public void FlipY()
	{
		scale = new Vector3(_scale.x, -_scale.y, _scale.z);
	}

	// The sprite's bounds in local space: the definition's centre and size times the sprite scale.
	public Bounds GetBounds()
	{
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		if (def == null || def.boundsData.Length < 2)
			return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 c = def.boundsData[0];
		Vector3 s = def.boundsData[1];
		return new Bounds(new Vector3(c.x * _scale.x, c.y * _scale.y, c.z * _scale.z),
			new Vector3(Mathf.Abs(s.x * _scale.x), Mathf.Abs(s.y * _scale.y), Mathf.Abs(s.z * _scale.z)));
	}

	void UpdateMaterial()
	{
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		Renderer r = GetComponent<Renderer>();
		if (def == null || def.material == null || r == null || r.sharedMaterial == def.material)
			return;
		r.sharedMaterial = def.material;
		if (onUpdateMaterial != null)
			onUpdateMaterial();
	}
}
