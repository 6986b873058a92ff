/*
 * Keeps a set of mails that grows page by page, held in two views: dicList keyed by mail id for
 * lookup, and list for index order, which is rebuilt from the dictionary on each load. Callers
 * track paging in currentPage and totalPage.
 */
using System;
using System.Collections.Generic;
using proto_structs;

public class MailList {
	public int currentPage = 0;
	public List<MailVo> GetMailList(){
		return list;
	}
	public void AddData(MailList newMailList){
		foreach(string key in newMailList.dicList.Keys){
			// A mail whose id is already present is replaced by the incoming copy.
			dicList[key]=newMailList.dicList[key];
		}
		list = new List<MailVo>(dicList.Values);
		// Merged mails are sorted by createdAt, largest first. SetData does not sort, so its order
		// follows the dictionary.
		list.Sort(delegate(MailVo _mail1, MailVo _mail2) {
			if(_mail1.createdAt == _mail2.createdAt) {
				return 0;
			}else if(_mail1.createdAt > _mail2.createdAt){
				return -1;
			}else{
				return 1;
			}
		});
	}
	public void SetData(List<MailVo> mailList){
		dicList.Clear();
		for(int i=0;i<mailList.Count;i++){
			// Dictionary.Add throws on a repeated id in mailList.
			dicList.Add(mailList[i].id,mailList[i]);
		}
		list = new List<MailVo>(dicList.Values);
	}
	/// <summary>
	/// Despite the parameter name, this takes a position in list, and it returns null outside
	/// 0..Count-1.
	/// </summary>
	public MailVo GetMailVoByIndex(int mailId) {
		if(mailId < 0 || mailId >= list.Count) {
			return null;
		}
		return list[mailId];
	}

	public MailVo GetMailVoById(string mailId){
		if(!dicList.ContainsKey(mailId)){
			return null;
		}
		return dicList[mailId];
	}
	
	public int GetMailIndexById(string mailId) {
      return  list.FindIndex( (mail)=> {return mail.id ==  mailId ;});
	}
	
	public int GetCount() {
		return list.Count;
	}
	
	public int totalPage = -1;

	List<MailVo> list = new List<MailVo>();

	Dictionary<string,MailVo> dicList = new Dictionary<string, MailVo>();

	public void RemoveMail( string mailId){
		if(dicList.ContainsKey(mailId)){
			MailVo vo=dicList[mailId];
			list.Remove(vo);
			dicList.Remove(mailId);
		}
	}
	
}
