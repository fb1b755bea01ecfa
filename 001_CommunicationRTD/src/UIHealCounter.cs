/*
 * Floating number that shows a heal value, fades its digit sprites over the last second of
 * TimeToLive, and destroys its GameObject once that time runs out. Init must run first to set
 * digits, scale and centring.
 */
using System;
using UnityEngine;

public class UIHealCounter : UICounterDynamic
{
    public float TimeToLive = 1.0f;

    public void Init( int damage )
    {
        ObjectName = "Prefab/UI/DamageNumber";
        Counter = damage;

        if( 100000 <= Counter )
        {
            transform.position = new Vector3( transform.position.x + 0.075f, transform.position.y, transform.position.z );
        }
        SpriteWidth = 1.15f;
        SetScale( GlobalDefines.iPhone5CounterScale );
        CalculationFigure();
        UpdateSprite();
    }

    private void Update()
    {
        UpdateCounter();
    }

    public void UpdateCounter()
    {
        if( TimeToLive > 0.0f )
        {
            TimeToLive -= Time.deltaTime;

            //徐々にＵＩをフェードさせる
            float alpha = Mathf.Min( TimeToLive, 1.0f );
            Sprites.ForEach( (sprite) =>
                {
                    Color color = sprite.color;
                    color.a = alpha;
                    sprite.color = color;
                } );
        }
        UpdateSprite();
        if( TimeToLive <= 0.0f )
        {
            Destroy( gameObject );
        }
    }

    public void SetScale( float scale )
    {
        for( int Index = 0; Index < Sprites.Count; ++Index )
        {
            Sprites[ Index ].transform.localScale = new Vector3( scale, scale, scale );
        }

        // SpriteWidth is scaled with the sprites so Centering spaces digits for their new size;
        // Init sets 1.15 just before this.
        SpriteWidth *= scale;
        Centering();
    }
}
