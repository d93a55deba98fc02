/*
 * Builds the Unit behind a mercenary GameObject: CreateUnit picks the class from Infos.ScriptType
 * and gives it the tuning entry at Infos.UpgradeIndex from the matching serialized array. Only the
 * anti-tank type writes a non-zero drop boost into the scene's DropConfig.
 */
using System;
using UnityEngine;

public class MercenaryMonoBehavior : UnitMonoBehaviour
{
    public Material MaterialLife;

	public MercenaryGatlingInfos[] GatlingInfos;
	public MercenaryGatlingLiteInfos[] GatlingLiteInfos;
	public MercenaryTriangleInfos[] TriangleInfos;
	public MercenaryNONOInfos[] NONOInfos;
	public MercenaryUFOXInfos[] UFOXInfos;
	public MercenaryUFOAInfos[] UFOAInfos;
	public MercenaryTargetInfos[] TargetInfos;
	public MercenaryHeliminatorInfos[] HeliminatorInfos;
	public MercenaryUFOZInfos[] UFOZInfos;
	public MercenaryTommyInfos[] TommyInfos;
	public MercenaryPsychoInfos[] PsychoInfos;
	public MercenaryCrokInfos[] CrokInfos;
	public MercenaryBoomerInfos[] BoomerInfos;
	public MercenarySuperNonoInfos[] SuperNonoInfos;

    /// <summary>
    /// Chosen type and upgrade index; UpgradeIndex must be a valid index into the array for that
    /// type, or the lookup throws IndexOutOfRangeException.
    /// </summary>
    public MercenariesManager.MercenaryInfos Infos;

    protected override Unit CreateUnit()
    {
		// DropConfig is found by name on every creation and its tank boost reset, so a boost left
		// by an earlier anti-tank mercenary does not carry over to other types.
		GameObject.Find("DropConfig").GetComponent<DropConfig>().DropBoostOnTank = 0; // Reset

        // NONE, and any type not matched below, throws instead of returning a unit.
        if (Infos.ScriptType == MercenaryType.NONE)
            throw new Exception("no mercenary");

        if (Infos.ScriptType == MercenaryType.AntiTank)
        {
            MercenaryRobot robot = new MercenaryRobot();
            robot.Infos = NONOInfos[Infos.UpgradeIndex];
			// The robot's upgrade copies its DropBoostOnTank into DropConfig; with the default of
			// 2 the config holds 2 until the next creation resets it.
			GameObject.Find("DropConfig").GetComponent<DropConfig>().DropBoostOnTank = NONOInfos[Infos.UpgradeIndex].DropBoostOnTank;
            return robot;
        }

        if (Infos.ScriptType == MercenaryType.CircleDefense)
        {
			MercenaryGatling gatling = new MercenaryGatling();
			gatling.Infos = GatlingInfos[Infos.UpgradeIndex];
			return gatling;
        }

		if (Infos.ScriptType == MercenaryType.CircleDefenseLite)
        {
			// CircleDefenseLite maps to MercenaryGatlingLite and CircleDefense to
			// MercenaryGatling, each with its own array.
			MercenaryGatlingLite gatling = new MercenaryGatlingLite();
			gatling.Infos = GatlingLiteInfos[Infos.UpgradeIndex];
			return gatling;
        }
		
        if (Infos.ScriptType == MercenaryType.AntiTriangle)
        {
            MercenaryTriangle triangle = new MercenaryTriangle();
            triangle.Infos = TriangleInfos[Infos.UpgradeIndex];
			return triangle;
        }

		if (Infos.ScriptType == MercenaryType.AntiMine)
        {
            MercenaryUFOX ufox = new MercenaryUFOX();
            ufox.Infos = UFOXInfos[Infos.UpgradeIndex];
			return ufox;
        }

		if (Infos.ScriptType == MercenaryType.MedalsCollector)
        {
            MercenaryUFOA ufoa = new MercenaryUFOA();
            ufoa.Infos = UFOAInfos[Infos.UpgradeIndex];
			return ufoa;
        }

		if (Infos.ScriptType == MercenaryType.SniperTarget)
        {
            MercenaryTarget target = new MercenaryTarget();
            target.Infos = TargetInfos[Infos.UpgradeIndex];
			return target;
        }
		
		if (Infos.ScriptType == MercenaryType.AntiFlyer)
        {
            // AntiFlyer maps to the smoke-launching MercenaryHeliminator.
            MercenaryHeliminator heliminator = new MercenaryHeliminator();
            heliminator.Infos = HeliminatorInfos[Infos.UpgradeIndex];
			return heliminator;
		}
		
		if (Infos.ScriptType == MercenaryType.AntiGeyserAndDalle)
        {
            MercenaryUFOZ ufoz = new MercenaryUFOZ();
            ufoz.Infos = UFOZInfos[Infos.UpgradeIndex];
			return ufoz;
        }
		
		if (Infos.ScriptType == MercenaryType.AntiVannon)
        {
            MercenayTommy tommy = new MercenayTommy();
            tommy.Infos = TommyInfos[Infos.UpgradeIndex];
			return tommy;
        }
		
		if (Infos.ScriptType == MercenaryType.AntiCanon)
        {
            MercenaryPsycho psycho = new MercenaryPsycho();
            psycho.Infos = PsychoInfos[Infos.UpgradeIndex];
			return psycho;
        }
		
		if (Infos.ScriptType == MercenaryType.AntiTurret)
        {
            MercenaryCrok crok = new MercenaryCrok();
            crok.Infos = CrokInfos[Infos.UpgradeIndex];
			return crok;
        }
		
		if (Infos.ScriptType == MercenaryType.AntiTurtle)
        {
            MercenaryBoomer boomer = new MercenaryBoomer();
            boomer.Infos = BoomerInfos[Infos.UpgradeIndex];
			return boomer;
        }

		if (Infos.ScriptType == MercenaryType.AntiArtillery)
        {
            MercenarySuperNono superNono = new MercenarySuperNono();
            superNono.Infos = SuperNonoInfos[Infos.UpgradeIndex];
			return superNono;
        }

        throw new Exception("no mercenary script defined");
    }
}
