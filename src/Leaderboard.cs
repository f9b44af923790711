/*
 * Rebuilds a ranked score text each frame. Character.all is sorted in place by score and the top
 * entries are written with their rank. If the main character falls outside them, it is appended
 * below a divider.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Leaderboard : MonoBehaviour
{
    public TextMeshProUGUI board;
    public string title = "leaderboard", topDivider = "---------";
    public int length = 5, scoreDeciPlaces = 2;
    public bool alwaysDisplayMainScore = true;

    private void Update()
    {
        string newBoard = title + "\n";
        bool mainDisplayed = false;
        Sort(Character.all);
        int endIndex = Mathf.Min(length, Character.all.Count);
        for (int i = 0; i < endIndex; i++)
        {
            Character c = Character.all[i];
            newBoard += WriteScoreboardLine(c);
            if (c == Character.main)
            {
                mainDisplayed = true;
            }
        }

        // endIndex > 0 skips the extra line when there are no characters.
        if (!mainDisplayed && endIndex > 0
            && alwaysDisplayMainScore)
        {
            newBoard += topDivider + "\n";
            newBoard += WriteScoreboardLine(Character.main);
        }

        board.text = newBoard;

    }

    public string WriteScoreboardLine(Character character)
    {
        if (character)
        {
            // Rank is the position in the already sorted list plus one.
            return (Character.all.FindIndex(c => c == character) + 1).ToString()
                + " "
                + character.characterName
                + " "
                + FormatScore(character.score, scoreDeciPlaces)
                + "\n";
        }
        return "";
    }

    public static string FormatScore(float score, int deciPlaces)
    {
        string format = "F" + deciPlaces;
        string containedScore = score.ToString(format);
        // Scores that round to zero at this precision print as a plain 0; for example, 0.001 with
        // two places would otherwise show as 0.00.
        if (containedScore == 0f.ToString(format))
        {
            return "0";
        }
        return containedScore;
    }

    public static void Sort(List<Character> array)
    {
        for (int i = 1; i < array.Count; i++)
        {
            Character key = array[i];
            int j = i - 1;

            // Insertion sort, highest score first. The strict > keeps equal scores in their
            // earlier order.
            while (j >= 0 && key.score > array[j].score)
            {
                array[j + 1] = array[j];
                j--;
            }
            array[j + 1] = key;
        }
    }
}
