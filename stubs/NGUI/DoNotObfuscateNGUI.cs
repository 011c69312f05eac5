// Stand-in for NGUI (the UI framework): DoNotObfuscateNGUI, the mark that keeps an obfuscator off a type.
using System;

public class DoNotObfuscateNGUI : Attribute { }
