using Game;
using Xunit;

public class RecordTests
{
    [Fact]
    public void GameRecordIsReadBackAfterRestart()
    {
        using (var game = new TestGame())
        {
            new GameRecordStateModel().IsIntroFinished = true;
            game.Restart();
            Assert.True(new GameRecordStateModel().IsIntroFinished);
        }
    }
}
