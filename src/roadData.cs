/*
 * Serializable road table row holding reward, diamonds, scene color, weather, top speed and thirty
 * numbered block fields. UID returns ID. Block1 to Block30 are read-only getters over the fields
 * of the same number, and PostLoad does nothing.
 */
using UnityEngine;
using System;

[Serializable]
public class roadData : BaseData {
public int ID;
public int reward;
public int diamonds;
public int sceneColor;
public int weather;
public float speedmax;
/// <summary>
/// The thirty block fields are plain serialized ints set from table data. No code in this class
/// reads or validates them.
/// </summary>
public int block1;
public int block2;
public int block3;
public int block4;
public int block5;
public int block6;
public int block7;
public int block8;
public int block9;
public int block10;
public int block11;
public int block12;
public int block13;
public int block14;
public int block15;
public int block16;
public int block17;
public int block18;
public int block19;
public int block20;
public int block21;
public int block22;
public int block23;
public int block24;
public int block25;
public int block26;
public int block27;
public int block28;
public int block29;
public int block30;

public int UID
{
	get{ return ID;}
}

/// <summary>
/// Each BlockN property returns blockN unchanged, so the field and the property always agree. The
/// same "Block" plus index naming lets code read them by name, as gridgroupData does for its 25.
/// </summary>
public int Block1
{
	get{ return block1;}
}

public int Block2
{
	get{ return block2;}
}

public int Block3
{
	get{ return block3;}
}

public int Block4
{
	get{ return block4;}
}

public int Block5
{
	get{ return block5;}
}

public int Block6
{
	get{ return block6;}
}

public int Block7
{
	get{ return block7;}
}

public int Block8
{
	get{ return block8;}
}

public int Block9
{
	get{ return block9;}
}

public int Block10
{
	get{ return block10;}
}

public int Block11
{
	get{ return block11;}
}

public int Block12
{
	get{ return block12;}
}

public int Block13
{
	get{ return block13;}
}

public int Block14
{
	get{ return block14;}
}

public int Block15
{
	get{ return block15;}
}

public int Block16
{
	get{ return block16;}
}

public int Block17
{
	get{ return block17;}
}

public int Block18
{
	get{ return block18;}
}

public int Block19
{
	get{ return block19;}
}

public int Block20
{
	get{ return block20;}
}

public int Block21
{
	get{ return block21;}
}

public int Block22
{
	get{ return block22;}
}

public int Block23
{
	get{ return block23;}
}

public int Block24
{
	get{ return block24;}
}

public int Block25
{
	get{ return block25;}
}

public int Block26
{
	get{ return block26;}
}

public int Block27
{
	get{ return block27;}
}

public int Block28
{
	get{ return block28;}
}

public int Block29
{
	get{ return block29;}
}

public int Block30
{
	get{ return block30;}
}

public void PostLoad()
{
}

}
