/*
 * Fills one leaderboard row with a one-based rank, the nickname and a compact score, colouring all
 * three green for an ally and white otherwise.
 */
using TMPro;
using UnityEngine;

namespace Game.UI.Windows.LeaderboardWindow
{
    public class UILeaderboardListItem : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI _nickname;
        [SerializeField] TextMeshProUGUI _num;
        [SerializeField] TextMeshProUGUI _score;

        public void SetData(int num, bool allie, string nickname, int score)
        {
            Color color = allie ? Color.green : Color.white;
            _num.text = $"{num + 1}.";
            _num.color = color;
            _nickname.text = nickname;
            _nickname.color = color;
            _score.text = ScoreToString(score);
            _score.color = color;
        }

        /// <summary>
        /// Compacts large scores: 1,500,000 gives 1.5kk, 250,000 gives 250k (truncated), 1,234
        /// gives 1.2k, and 1,000 or less is printed as is.
        /// </summary>
        string ScoreToString(int score)
        {
            if (score > 1000000)
                return $"{System.Math.Round((double)score / 1000000, 1)}kk";
            if (score > 100000)
                return $"{(int)((double)score / 1000)}k";
            if (score > 1000)
                return $"{System.Math.Round((double)score / 1000, 1)}k";
            return score.ToString();
        }
    }
}
