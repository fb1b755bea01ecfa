// Stand-in for NGUI's UISlicedSprite: a sprite drawn nine-sliced; here the same as UISprite.
public class UISlicedSprite : UISprite
{
}
