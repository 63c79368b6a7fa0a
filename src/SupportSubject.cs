/*
 * Support topic with an id, whose name TextManager translates on request.
 */
using Obtebex.DataStructs;

public class SupportSubject {
	public int				id;
	public string			originalName;
	
	public SupportSubject(){}
	
	public string GetTranslatedName(){
		return TextManager._GetText(originalName, "Menu support");
	}
}
