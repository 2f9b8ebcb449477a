/*
 * Event argument that carries one MyAchievement to the handlers of an achievement event.
 */
using UnityEngine;
using System;

public class AchievementEventArg : EventArgs {  
    public MyAchievement Data;
  
    //create constructor
    public AchievementEventArg(MyAchievement e) { 
       Data = e;  
    }  
}  
