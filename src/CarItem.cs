/*
 * Holds one car's stats as plain settable properties. The default constructor only marks ID as -1;
 * the full constructor copies every argument and derives driftcontrol from desccontrol.
 * DebugToString logs ID, name, speed, operation, sprite path and the sell and buy prices to the
 * Unity console.
 */
using UnityEngine;

public class CarItem
{
	public CarItem()
	{
		ID = -1;
	}

	public  CarItem(int id, string name, float speed, decimal sell_gold, decimal buy_gold, float add_gold,string operation,string spritePath,decimal output_gold,int merge_exp,string desccontrol,int buy_diamond,int bonusCar_level,string carpath,int diamond,int addiamond)
	{
		ID = id;
		Name = name;
		Speed = speed;
		Operation = operation;
		SpritePath = spritePath;
		Sell_Gold = sell_gold;
		Buy_Gold = buy_gold;
		Add_Gold = add_gold;
		OutputGold_second = output_gold;
		Merge_Exp = merge_exp;
		this.desccontrol = desccontrol;
		this.buy_diamond = buy_diamond;
		this.bonusCar_level = bonusCar_level;
		// This replaces the spritePath value set above, so the stored path is "Car/" plus the ID;
		// for example, ID 12 gives "Car/12".
		SpritePath = "Car/"+ID.ToString();
		car_path = carpath;
		newcar_diamond = diamond;
		newcar_addiamond = addiamond;

		// Drops the last character of desccontrol and scales the rest by 0.01, so "35x" gives
		// 0.35. An empty string makes Substring throw, and text that is not a number makes
		// float.Parse throw (it uses the current culture).
		driftcontrol = float.Parse(desccontrol.Substring(0,desccontrol.Length-1))*0.01f;
	}
    public int ID
	{ get; set; }

    public string Name
    { get; set; }

    public float Speed
    { get; set; }

    public string Operation
    { get; set; }

	public string SpritePath
	{ get; set; }

	public decimal Sell_Gold
	{ get; set; }
    public decimal Buy_Gold
    { get; set; }

	public float Add_Gold
	{ get; set; }

	public decimal OutputGold_second
	{ get; set; }

	public int Merge_Exp
	{ get; set; }

	public string desccontrol
	{ get; set; }

	public float driftcontrol
	{ get; set; }

	public int buy_diamond
	{ get; set; }

	public int bonusCar_level
	{ get; set; }

	public string car_path
	{ get; set; }

	public int newcar_diamond
	{ get; set; }

	public int newcar_addiamond
	{ get; set; }

	public void DebugToString()
	{
		Debug.Log(string.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}",ID.ToString(),Name,Speed.ToString(),Operation,SpritePath,Sell_Gold.ToString(),Buy_Gold.ToString()));
	}
}
