/*
 * Groups a list of levels under a package number; the list starts empty.
 */
using System.Collections.Generic;

public class Package
{
    public Package(int number)
	{
        Number = number;
        Levels = new List<Level>();
	}

    public int Number
            {get; private set;}
    public IList<Level> Levels
            {get; private set;}
}
