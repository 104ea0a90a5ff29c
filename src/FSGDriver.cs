/*
 * Serializable profile text for one driver, linked to a Driver enum value.
 */
using System;
using UnityEngine;

[Serializable]
public class FSGDriver {
   public string RealName;
   public string NickName;
   public int Age;
   public int YearsRacing;
   public string Hobbies;
   public string HomeTown;
   public GameConstants.Driver DriverRef;
}
