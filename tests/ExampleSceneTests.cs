/*
 * After two simulated seconds the example cube has turned 10 degrees about Y, five per second.
 */
using Host;
using UnityEngine;

public class ExampleSceneTests
{
    [Fact]
    public void CubeTurnsFiveDegreesASecondAboutY()
    {
        Game.Start("ActExample");
        Engine.Run(2f);
        Assert.Equal(10f, GameObject.Find("Cube").transform.localEulerAngles.y, 2);
    }
}
