using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerProgressionTests : EngineTest
{
    [Fact]
    public void LevelInfosFallBackToTheLastLevelAndLifeGrowsByATenth()
    {
        PlayerProgression progression = new GameObject("Progression").AddComponent<PlayerProgression>();
        progression.LevelInfos = new List<LevelInfos>
        {
            new LevelInfos { Level = 1, Xp = 0 },
            new LevelInfos { Level = 2, Xp = 150 },
        };

        Assert.Same(progression, PlayerProgression.Instance);
        Assert.Equal(150, PlayerProgression.Instance.GetLevelInfos(2).Xp);
        Assert.Equal(2, PlayerProgression.Instance.GetLevelInfos(9).Level);
        Assert.Equal(new[] { 200, 220, 242, 266 }, System.Array.ConvertAll(new[] { 1, 2, 3, 4 }, PlayerProgression.GetLife));
    }
}
