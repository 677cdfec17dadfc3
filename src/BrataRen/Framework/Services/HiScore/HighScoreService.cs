/*
 * Contract for submitting new scores and querying the high score.
 */
namespace BrataRen.Framework.Services.HiScore
{
    public interface HighScoreService
    {
        void NewScore(int score);
        int GetHighScore();
    }
}
