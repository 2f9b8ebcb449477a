/*
 * Holds one achievement's id, name, type and step progress toward a required count, with the
 * unlocked state read from an attached platform IAchievement.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class MyAchievement {
	private string _id;
	private string _name;
	private string _description;
	private int _stepToUnlock;
	private int _currentStep;
	private bool _isUnlocked;
	private AchievementType _type;
	private IAchievement _nativeAchievement;

	public MyAchievement(string id, string name, int stepToUnlock, AchievementType type, string description = ""){
		Id = id;
		Name = name;
		StepToUnlock = stepToUnlock;
		Type = type;
		Description = description;
		_currentStep = 0;
	}

	public string Name{
		get{return _name;}
		set{_name = value;}
	}

	public string Description{
		get{ return _description;}
		set{_description = value;}
	}
	
	public int StepToUnlock {
		get{ return _stepToUnlock;}
		set{ _stepToUnlock = value;}
	}
	
	public bool IsUnlocked(){
		// Unlocked state comes only from the attached native achievement, not from the local step
		// count; it is false while none is attached.
		return (_nativeAchievement != null) ? _nativeAchievement.completed : false;
	}

	public void IncreaseStep(int step){
		_currentStep += step;
		// Progress is capped at the unlock count: with 10 needed and 8 done, adding 4 gives 10,
		// not 12.
		_currentStep = Mathf.Min(_currentStep, _stepToUnlock);
	}

	public float ProgressPercentage {
		// Gives percent complete, such as 3 of 12 steps giving 25.
		get{return _currentStep*100.0f/_stepToUnlock;}
	}

	public string Id{
		get{ return _id;}
		set{ _id = value;}
	}
	
	public AchievementType Type{
		get{ return _type;}
		set{ _type = value;}
	}
	
	public int CurrentStep{
		get {return _currentStep;} 
		// Setting the step clamps it to the unlock count the same way IncreaseStep does.
		set {_currentStep = Mathf.Min(value, _stepToUnlock);}
	}

	public IAchievement NativeAchievement{
		get{ return _nativeAchievement;}
		set{ _nativeAchievement = value;}
	}
}
